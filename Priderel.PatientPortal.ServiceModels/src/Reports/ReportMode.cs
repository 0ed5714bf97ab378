/*
 * Single or multiple report mode; SingleReport, at zero, is the default.
 */
namespace Priderel.PatientPortal.ServiceModels.Reports
{
    public enum ReportMode
    {
        SingleReport = 0,
        MultiReport = 1
    }
}
