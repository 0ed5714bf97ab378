/*
 * Login failure kinds; an unset value reads as NoMatchingUserAccount, which is zero.
 */
namespace Priderel.PatientPortal.ServiceModels.Security.Login
{
    public enum LoginErrorType
    {
        NoMatchingUserAccount = 0,
        AccountIsLocked = 1,
        GeneralError = 2
    }
}
