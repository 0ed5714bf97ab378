/*
 * Full report: the summary fields from ReportSummaryModel plus the content and a compression flag,
 * all marked as DataMember for data contract serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Priderel.PatientPortal.ServiceModels.Reports
{
    [DataContract]
    public class ReportModel : ReportSummaryModel
    {
        protected ReportModel()
        {
            
        }

        /// <summary>
        /// Summary fields go to the base constructor. reportQueryId and reportDate are optional and
        /// default to null.
        /// </summary>
        public ReportModel(Guid entityId, string reportTypeId, string name, string content, DateTime createdOnUtc, int order, int version, bool isCompressed, Guid? reportQueryId = null, DateTime? reportDate = null) : base(entityId, reportTypeId, name, createdOnUtc, order, version, reportQueryId, reportDate)
        {
            Content = content;
            IsCompressed = isCompressed;
        }

        [DataMember]
        public string Content { get; set; }

        [DataMember]
        public bool IsCompressed { get; set; }
    }
}
