/*
 * One baby diary report with its ids, date, title, location and HTML body. Every member is marked
 * DataMember and is serialized. Unset Guids read as empty and unset DateTimes as
 * DateTime.MinValue.
 */
using System;
using System.Runtime.Serialization;

namespace Priderel.PatientPortal.ServiceModels.BabyDiaryReports
{
    [DataContract]
    public class BabyDiaryReportModel
    {
        [DataMember]
        public Guid BabyDiaryEntityId { get; set; }

        [DataMember]
        public Guid ReportId { get; set; }

        [DataMember]
        public Guid ReportGroupId { get; set; }

        [DataMember]
        public Guid EntityId { get; set; }

        [DataMember]
        public DateTime ReportDate { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string CareLocation { get; set; }

        [DataMember]
        public string HtmlContent { get; set; }

        [DataMember]
        public DateTime LastUpdated { get; set; }

        [DataMember]
        public bool HasChanged { get; set; }
    }
}
