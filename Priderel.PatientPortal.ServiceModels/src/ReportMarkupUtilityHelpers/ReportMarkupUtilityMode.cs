/*
 * Nests the markup mode enum in a static class; PerformMarkup, at zero, is what an unset mode
 * reads as.
 */
namespace Priderel.PatientPortal.ServiceModels.ReportMarkupUtilityHelpers
{
    public static class ReportMarkupUtilityHelpers
    {
        public enum ReportMarkupUtilityMode
        {
            PerformMarkup = 0,
            TranslateMarkupForPatientPortalWeb = 1,
            TranslateMarkupForXamarin = 2,
            TranslateWithNoMarkup = 3
        }
    }
}
