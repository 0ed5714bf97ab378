/*
 * Registers push for an entity asynchronously; SaveToken takes a token synchronously.
 */
namespace BadgerNotes.Services.Core.Interfaces;

public interface ISharedPushNotificationService
{
    Task RegisterAsync(Guid entityId, CancellationToken cancellationToken);

    void SaveToken(string token);
}
