/*
 * Data contract summary of a report: id, type, name, creation time, order, version, and an
 * optional query id and report date. Only members marked DataMember take part in
 * DataContractSerializer output.
 */
using System;
using System.Runtime.Serialization;

namespace Priderel.PatientPortal.ServiceModels.Reports
{
    [DataContract]
    public class ReportSummaryModel
    {
        /// <summary>
        /// Protected, so outside code must use the full constructor. ReportModel's own protected
        /// constructor still chains here.
        /// </summary>
        protected ReportSummaryModel()
        {
            
        }

        /// <summary>
        /// Unlike in ReportModel's constructor, the query id and date are required parameters here,
        /// though either may be passed as null.
        /// </summary>
        public ReportSummaryModel(Guid entityId, string reportTypeId, string name, DateTime createdOnUtc, int order, int version, Guid? reportQueryId, DateTime? reportDate)
        {
            EntityId = entityId;
            ReportTypeId = reportTypeId;
            Name = name;
            CreatedOnUtc = createdOnUtc;
            Order = order;
            Version = version;
            ReportQueryId = reportQueryId;
            ReportDate = reportDate;
        }

        [DataMember]
        public Guid EntityId { get; set; }
        [DataMember]
        public string ReportTypeId { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public DateTime CreatedOnUtc { get; set; }
        [DataMember]
        public int Order { get; set; }
        [DataMember]
        public int Version { get; set; }
        [DataMember]
        public Guid? ReportQueryId { get; set; }
        [DataMember]
        public DateTime? ReportDate { get; set; }
    }
}
