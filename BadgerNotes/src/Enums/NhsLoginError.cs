/*
 * Login errors from 1; later members auto-increment, AccountIsLocked being 6.
 */
namespace BadgerNotes.Enums;

public enum NhsLoginError
{
    LoginUnknownError = 1,
    LoginUserNotFoundError, // Unregistered error
    RegistrationUnknownError,
    NoConsentGiven,
    DemographicsCheckFailed,
    AccountIsLocked
}
