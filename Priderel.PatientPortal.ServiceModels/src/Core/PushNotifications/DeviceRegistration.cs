/*
 * Holds a device's push notification service platform and handle along with its notification hub
 * registration id, all as strings set by the constructor or the setters.
 */
namespace Priderel.PatientPortal.ServiceModels.Core.PushNotifications
{
    public class DeviceRegistration
    {
        public DeviceRegistration()
        {
        }

        public DeviceRegistration(string pnsPlatform, string pnsDeviceHandle, string notificationHubRegistrationId)
        {
            PNSPlatform = pnsPlatform;
            PNSDeviceHandle = pnsDeviceHandle;
            NotificationHubRegistrationId = notificationHubRegistrationId;
        }

        public string PNSPlatform { get; set; }

        public string PNSDeviceHandle { get; set; }

        public string NotificationHubRegistrationId { get; set; }
    }
}
