namespace Priderel.PatientPortal.ServiceModels.Http.HttpStatusCode
{
    /// <summary>
    /// Contains status codes always in the 48x number range. This range is always available for custom use.
    /// </summary>
    public enum CustomHttpStatusCode
    {
        /// <summary>
        /// Numbers are sent as HTTP status codes, so clients depend on these exact values.
        /// </summary>
        ForceMobileAppLogout = 480,
        UserAccountIsDisabled = 481,
        UserAccountRequiresPasswordReset = 482,
        ForceMobileAppReauthenticate = 483,
        InvalidDemographics = 484
    }
}
