/*
 * Report summary as sent in a response. It mirrors ReportSummaryModel but has no data contract
 * attributes and adds a CreatedOnLocalFormatted string. The protected parameterless constructor
 * lets ReportResponseModel chain to it.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.Reports
{
    public class ReportSummaryResponseModel
    {
        protected ReportSummaryResponseModel()
        {
            
        }

        public ReportSummaryResponseModel(Guid entityId, string reportTypeId, string name, DateTime createdOnUtc, string createdOnLocalFormatted, int order, int version, Guid? reportQueryId, DateTime? reportDate)
        {
            EntityId = entityId;
            ReportTypeId = reportTypeId;
            Name = name;
            CreatedOnUtc = createdOnUtc;
            // Supplied ready-formatted by the caller. Nothing here derives it from CreatedOnUtc,
            // so the two values are only as consistent as the caller makes them.
            CreatedOnLocalFormatted = createdOnLocalFormatted;
            Order = order;
            Version = version;
            ReportQueryId = reportQueryId;
            ReportDate = reportDate;
        }

        public Guid EntityId { get; set; }
        public string ReportTypeId { get; set; }
        public string Name { get; set; }
        public DateTime CreatedOnUtc { get; set; }
        public string CreatedOnLocalFormatted { get; set; }
        public int Order { get; set; }
        public int Version { get; set; }
        public Guid? ReportQueryId { get; set; }
        public DateTime? ReportDate { get; set; }
    }
}
