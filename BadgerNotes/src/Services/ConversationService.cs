using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using Priderel.PatientPortal.ServiceModels;
using Priderel.PatientPortal.ServiceModels.SupportConversation;

namespace BadgerNotes.Services;

/// <summary>
/// Conversation calls go through the shared HTTP service; reads return null on any unsuccessful
/// response instead of throwing.
/// </summary>
public class ConversationService : IConversationService
{
    private readonly IHttpService _httpService;

    public ConversationService(IHttpService httpService)
    {
        _httpService = httpService;
    }

    /// <summary>
    /// Retrieves a list of all support recording conversations for the given entity and conversation type.
    /// </summary>
    /// <param name="entityId">The entityId of the pregnancy planner</param>
    /// <param name="conversationType">The type of conversation we want to retrieve</param>
    /// <param name="cancellationToken">The CancellationToken</param>
    public async Task<SupportConversationListContainer> GetSupportConversationListAsync(Guid entityId, SupportConversationType conversationType, CancellationToken cancellationToken)
    {
        // Reads are sent as POST with an empty body; the entity and type travel only in the path.
        var url = $"api/PregPlannerApi/GetSupportConversationList/{entityId}/{conversationType}";

        var result = await _httpService.Post<SupportConversationListContainer>(url, new Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);

        return result.Success ? result.Value : null;
    }

    /// <summary>
    /// Retrieves an existing support conversation
    /// </summary>
    public async Task<SupportConversation> GetSupportConversationAsync(Guid entityId, SupportConversationType conversationType, string noteCreatedOnLocalUrlSafe, CancellationToken cancellationToken)
    {
        // Without a note timestamp the shorter route is used, leaving the server to choose which
        // conversation to return. The timestamp must already be URL-safe, as it is inserted
        // unescaped.
        var url = noteCreatedOnLocalUrlSafe != null
            ? $"api/PregPlannerApi/GetSupportConversation/{entityId}/{conversationType}/{noteCreatedOnLocalUrlSafe}"
            : $"api/PregPlannerApi/GetSupportConversation/{entityId}/{conversationType}";

        var result = await _httpService.Post<SupportConversation>(url, new Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);

        return result.Success ? result.Value : null;
    }

    /// <summary>
    /// Saves a support conversation
    /// </summary>
    public async Task<bool> SetSupportConversation(Guid entityId, SupportConversation conversation)
    {
        var url = $"api/PregPlannerApi/SetSupportConversation/{entityId}";

        // No cancellation token is passed here, so a save cannot be cancelled by the caller.
        var result = await _httpService.Post<bool>(url, conversation, CancellationToken.None).ConfigureAwait(false);

        // Only transport success is reported; the bool the server returns in the body is not
        // checked.
        return result.Success;
    }
}
