/*
 * Holds the push platform, device handle, hub registration id and permission info for one device.
 * The parameterless constructor lets the object be built empty and filled through its setters,
 * while the other constructor sets all four values at once.
 */
namespace BadgerNotes.Models.PushNotifications
{
    public class DeviceRegistration
    {
        public string PNSPlatform { get; set; }

        public string PNSDeviceHandle { get; set; }

        public string NotificationHubRegistrationId { get; set; }

        public DeviceNotificationInfo DeviceNotificationInfo { get; set; }

        public DeviceRegistration() {}

        public DeviceRegistration(string pnsPlatform, string pnsDeviceHandle, string notificationHubRegistrationId, DeviceNotificationInfo deviceNotificationInfo)
        {
            PNSPlatform = pnsPlatform;
            PNSDeviceHandle = pnsDeviceHandle;
            NotificationHubRegistrationId = notificationHubRegistrationId;
            DeviceNotificationInfo = deviceNotificationInfo;
        }
    }
}
