/*
 * Wraps the device's notification permission state as a single AppPermission value.
 */
using BadgerNotes.Enums;

namespace BadgerNotes.Models.PushNotifications
{
    public class DeviceNotificationInfo
    {
        public AppPermission NotificationPermission { get; set; }
    }
}
