/*
 * Severity levels ordered from None up to Severe by their numbers.
 */
namespace Priderel.PatientPortal.ServiceModels.Core
{
    public enum Severity
    {
        None = 0,
        OK = 1,
        Info = 2,
        Warn = 3,
        Severe = 4
    }
}
