/*
 * Sparse explicit values, so zero and the numbers between them match no member.
 */
namespace Priderel.PatientPortal.ServiceModels.Reports
{
    public enum UnitLogoReportType
    {
        WelcomeReport = 10,
        IntergrowthChart = 13,
        IntergrowthEstimatedFetalWeightChart = 18
    }
}
