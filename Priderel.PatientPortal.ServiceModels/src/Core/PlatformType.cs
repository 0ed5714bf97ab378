/*
 * Client platforms; Unknown, at zero, is the default when unset.
 */
namespace Priderel.PatientPortal.ServiceModels.Core
{
    public enum PlatformType
    {
        Unknown = 0,
        Web = 1, 
        Mobile = 2
    }
}
