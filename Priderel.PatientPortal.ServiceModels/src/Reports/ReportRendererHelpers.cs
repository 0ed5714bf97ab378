/*
 * Nests the renderer enum in a static class; HtmlReportRenderer, at zero, is the default.
 */
namespace Priderel.PatientPortal.ServiceModels.Reports
{
    public static class ReportRendererHelpers
    {
        public enum ReportRenderer
        {
            HtmlReportRenderer = 0,
            HtmlPatientPortalMobileAppRenderer = 1,
        }
    }
}
