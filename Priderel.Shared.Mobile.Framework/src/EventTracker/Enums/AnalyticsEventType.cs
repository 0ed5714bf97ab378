namespace Priderel.Shared.Mobile.Framework.EventTracker.Enums
{
    /// <summary>
    /// Names of the analytics events; the member name is the event name sent.
    /// </summary>
    public enum AnalyticsEventType
    {
        Other,
        ScreenVisited,
        ErrorOccurred,
        Exception,
        ApiRequestFailure,
        ApiRequestException,
        MobileAppUnAuthorised,
        MobileAppFileDownloadUnAuthorised,
        UserIdleTimerTimedOut,
        NotificationRegistrationError,
        VerificationProcessStarted,
        VerifyNumberFailed,
        SingUpFailed,
        CreateAccountFailed,
        AC100,
        PageDeleteAccountInfo
    }
}
