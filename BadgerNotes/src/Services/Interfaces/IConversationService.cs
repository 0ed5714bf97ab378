using Priderel.PatientPortal.ServiceModels.SupportConversation;

namespace BadgerNotes.Services.Interfaces;

/// <summary>
/// Conversations are identified by their creation time, not an id.
/// </summary>
public interface IConversationService
{
    Task<SupportConversationListContainer?> GetSupportConversationListAsync(Guid entityId, SupportConversationType conversationType, CancellationToken cancellationToken);

    /// <summary>
    /// Used to preview a conversation to be added, and to view a conversation
    /// This service method expects the conversation date to be in local value, url safe format
    /// </summary>
    Task<SupportConversation?> GetSupportConversationAsync(Guid entityId, SupportConversationType conversationType, string noteCreatedOnLocalUrlSafe, CancellationToken cancellationToken);

    /// <summary>
    /// Used to add a new conversation
    /// </summary>
    Task<bool> SetSupportConversation(Guid entityId, SupportConversation conversation);
}
