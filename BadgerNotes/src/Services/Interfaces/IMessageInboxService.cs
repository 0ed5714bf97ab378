/*
 * Declares inbox reads, unread counts and marking messages as read for an entity. GetMessageInbox
 * and GetUnreadMessageCount take forceRefresh, which defaults to false, while
 * GetOfflineMessageInbox takes no entity or token.
 */
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Models.MessageInbox;

namespace BadgerNotes.Services.Interfaces;

public interface IMessageInboxService
{
    Task<bool> MarkAsRead(Guid entityId, Message message, CancellationToken cancellationToken);

    Task<MessageInboxResult> GetMessageInbox(Guid entityId, CancellationToken cancellationToken, bool forceRefresh = false);

    Task<List<Message>> GetOfflineMessageInbox();

    Task<int> GetUnreadMessageCount(Guid entityId, CancellationToken cancellationToken, bool forceRefresh = false);

    void RefreshMessageCounter();
}
