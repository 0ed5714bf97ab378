/*
 * Event for viewing a maternity report by type identifier and version, with the context fixed to
 * MaternityReportViewed.
 */
namespace Priderel.PatientPortal.ServiceModels.Log.Events
{
	public class MaternityReportViewEvent : BaseEvent
	{
		public string ReportTypeId { get; set; }
		public int ReportVersion { get; set; }

		public MaternityReportViewEvent() { }

		public MaternityReportViewEvent(string reportTypeId, int reportVersion) : base(EventContext.MaternityReportViewed)
		{
			ReportTypeId = reportTypeId;
			ReportVersion = reportVersion;
		}
	}
}
