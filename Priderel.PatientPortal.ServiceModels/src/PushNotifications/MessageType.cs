/*
 * Push message kinds; plain Notification, at zero, is the default.
 */
namespace Priderel.PatientPortal.ServiceModels.PushNotifications
{
    public enum MessageType
    {
        Notification = 0,
        RedWarningReading = 1,
        AmberWarningReading = 2,
        InformationalReading = 3
    }
}
