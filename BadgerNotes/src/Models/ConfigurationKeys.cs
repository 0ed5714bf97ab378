/*
 * String constants naming stored configuration entries; the value, not the member name, is the
 * key, so NhsRegistrationRefreshToken's key is REFRESH_TOKEN.
 */
namespace BadgerNotes.Models;

public static class ConfigurationKeys
{
    public const string ServerCode = "SERVER_CODE";
    public const string AppInstanceId = "APP_INSTANCE_ID";
    public const string HumanReadableDeviceId = "DEVICE_HUMAN_READABLE_DEVICE_ID";
    public const string NhsRegistrationId = "NHS_REGISTRATION_ID";
    public const string NhsRegistrationRefreshToken = "REFRESH_TOKEN";
    public const string IdentityProviderType = "IDENTITY_PROVIDER_TYPE";
}
