/*
 * Contract for registering an entity for push notifications and storing a device token
 * synchronously.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BadgerNotes.Services.Interfaces
{
    public interface ISharedPushNotificationService
    {
        Task RegisterAsync(Guid entityId, CancellationToken cancellationToken);
        void SaveToken(string token);
    }
}
