/*
 * Reads and writes inbox messages in the local Message table, with each method passing straight
 * through to the shared database context service.
 */
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Data.Services.Interfaces;

namespace BadgerNotes.Data.Repositories;
public class MessageInboxRepository : IMessageInboxRepository
{
    private readonly IDatabaseContextService _databaseContextService;

    public MessageInboxRepository(IDatabaseContextService databaseContextService)
    {
        _databaseContextService = databaseContextService;
    }

    public async Task DeleteAllMessagesAsync()
    {
        // Clears every row of the Message table, with no filter.
        await _databaseContextService.DeleteAllAsync<Message>().ConfigureAwait(false);
    }

    public async Task<List<Message>> GetMessageInboxAsync()
    {
        // Sorted newest first by ReceivedOn, so the latest message is at index 0.
        return await _databaseContextService.QueryAsync<Message>("SELECT * FROM Message ORDER BY ReceivedOn DESC");
    }

    public async Task UpdateMessageAsync(Message message)
    {
        await _databaseContextService.UpdateAsync(message).ConfigureAwait(false);
    }

    public async Task InsertMessageAsync(Message message)
    {
        await _databaseContextService.InsertAsync(message).ConfigureAwait(false);
    }
}
