/*
 * Event for a baby report view; unlike the care record event, its report date is not nullable, and
 * its context is BabyDiaryReportViewed.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.Log.Events
{
	public class BabyReportViewEvent : BaseEvent
	{
		public Guid ReportId { get; set; }
		public Guid ReportGroupId { get; set; }
		public DateTime ReportDate { get; set; }
		
		public BabyReportViewEvent() { }

		public BabyReportViewEvent(Guid reportId, Guid reportGroupId, DateTime reportDate) : base(EventContext.BabyDiaryReportViewed)
		{
			ReportId = reportId;
			ReportGroupId = reportGroupId;
			ReportDate = reportDate;
		}
	}
}
