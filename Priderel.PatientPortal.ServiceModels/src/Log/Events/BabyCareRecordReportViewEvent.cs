/*
 * Event recording a view of a baby care record report by type, version, optional date and query
 * identifier; the public constructor always sets the context to BabyCareRecordReportViewed.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.Log.Events
{
	public class BabyCareRecordReportViewEvent : BaseEvent
	{
		public string ReportTypeId { get; set; }
		public int ReportVersion { get; set; }
		public DateTime? ReportDate { get; set; }
		public Guid ReportQueryId { get; set; }

		protected BabyCareRecordReportViewEvent() { }

		public BabyCareRecordReportViewEvent(string reportTypeId, int reportVersion, DateTime? reportDate, Guid reportQueryId) :
			base(EventContext.BabyCareRecordReportViewed)
		{
			ReportTypeId = reportTypeId;
			ReportVersion = reportVersion;
			ReportDate = reportDate;
			ReportQueryId = reportQueryId;
		}
	}
}
