/*
 * Keeps an offline copy of knibblet groups per entity in the OfflineKnibbletGroup table: an upsert
 * wipes that entity's rows and inserts the new list, and reads return whatever rows the last
 * upsert left.
 */
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Data.Services.Interfaces;
using Priderel.PatientPortal.ServiceModels.Leaflets;

namespace BadgerNotes.Data.Repositories;

public class LeafletRepository : ILeafletRepository
{
    private readonly IDatabaseContextService _databaseContextService;
    public LeafletRepository(IDatabaseContextService databaseContextService)
    {
        _databaseContextService = databaseContextService;
    }

    /// <summary>
    /// Replaces rather than merges: an empty list leaves the entity with no rows, and the delete
    /// and each insert are separate awaited calls.
    /// </summary>
    public async Task UpsertOfflineKnibbletGroupsAsync(Guid entityId, List<KnibbletGroupModel> knibbletGroups)
    {
        await DeleteAsync(entityId);

        foreach (var item in knibbletGroups)
        {
            var offlineGroup = OnlineKnibbletGroupToOfflineKnibbletGroup(entityId,item);
            await _databaseContextService.InsertAsync(offlineGroup);
        }
    }

    public async Task DeleteAsync(Guid entityId)
    {
        await _databaseContextService.ExecuteScalarAsync<int>("DELETE FROM OfflineKnibbletGroup WHERE EntityId = ?", entityId);
    }

    public async Task<List<OfflineKnibbletGroup>> GetOfflineKnibbletGroupAsync(Guid entityId)
    {
        // There is no ORDER BY, so row order is whatever the database returns.
        return await _databaseContextService.QueryAsync<OfflineKnibbletGroup>("SELECT * FROM OfflineKnibbletGroup WHERE EntityId = ?", entityId);
    }

    private OfflineKnibbletGroup OnlineKnibbletGroupToOfflineKnibbletGroup(Guid entityId, KnibbletGroupModel online)
    {
        // The entity id comes from the caller, not from the model.
        return new OfflineKnibbletGroup(entityId, online.PrimaryLibraryId, online.Title, online.LibraryIds, online.KnibbletIds);
    }
}
