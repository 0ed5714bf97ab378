/*
 * Contract for handling one incoming push notification message. The message arrives as the shared
 * base type for push notification messages.
 */
using BadgerNotes.Models.PushNotifications;
using BadgerNotes.Models.PushNotifications.Entity;
using BadgerNotes.Services.WebServices.PushProxy.Models.Requests;
using Priderel.PatientPortal.ServiceModels.DevicePushNotifications;
using System.Threading.Tasks;

namespace BadgerNotes.Services.Interfaces
{
    public interface IDevicePushNotificationService
    {
        Task ReceiveNotification(PushNotificationMessageBase input);
    }
}
