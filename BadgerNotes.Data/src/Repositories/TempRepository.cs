/*
 * Adds, lists, counts and clears TempModel rows in the local database through
 * IDatabaseContextService.
 */
using BadgerNotes.Data.Models;
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Data.Services.Interfaces;

namespace BadgerNotes.Data.Repositories;

public class TempRepository : ITempRepository
{
    private readonly IDatabaseContextService _databaseContextService;

    public TempRepository(IDatabaseContextService databaseContextService)
    {
        _databaseContextService = databaseContextService;
    }

    public async Task Add(ITempModel value)
    {
        // The value is passed on as a TempModel, so it goes into the TempModel table.
        await _databaseContextService.InsertAsync(value as TempModel).ConfigureAwait(false);
    }

    /// <summary>
    /// Get temp Message
    /// </summary>
    /// <returns>List of temp messages</returns>
    public async Task<List<TempModel>> GetAll()
    {
        var list = await _databaseContextService.QueryAsync<TempModel>("SELECT * FROM TempModel").ConfigureAwait(false);

        // A null query result becomes an empty list, so callers can iterate without a null check.
        return list ?? new List<TempModel>();
    }

    /// <summary>
    /// Get count of temp messages
    /// </summary>
    /// <returns>Count</returns>
    public async Task<string> GetCount()
    {
        var count = await _databaseContextService.ExecuteScalarAsync<int>("SELECT Count(*) FROM TempModel").ConfigureAwait(false);

        // The count is returned as text; for example, three rows give "3".
        return count.ToString();
    }

    /// <summary>
    /// Remove all temp entries
    /// </summary>
    public async Task RemoveAll()
    {
        // Deletes every TempModel row in one call.
        await _databaseContextService.DeleteAllAsync<TempModel>();
    }
}
