/*
 * Takes one incoming push message typed as the PushNotificationMessageBase base class.
 */
using BadgerNotes.Models.PushNotifications;

namespace BadgerNotes.Services.Core.Interfaces;

public interface IDevicePushNotificationService
{
    Task ReceiveNotification(PushNotificationMessageBase input);
}
