/*
 * Reads, writes and deletes snapshots in the local database through IDatabaseContextService. A
 * Snapshot row is found by class name and id, and it owns SnapshotValue rows linked by SnapshotId.
 * Inserting writes the parent row first and then each value; deleting removes the values before
 * the parent.
 */
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Data.Services.Interfaces;

namespace BadgerNotes.Data.Repositories
{
    public class SnapshotRepository : ISnapshotRepository
    {
        private readonly IDatabaseContextService _databaseContextService;
        public SnapshotRepository(IDatabaseContextService databaseContextService)
        {
            this._databaseContextService = databaseContextService;
        }

        public async Task<ISnapshot> GetSnapShotAsync(string className, string id)
        {
            var result = await this._databaseContextService.QueryAsync<Snapshot>("SELECT * FROM Snapshot WHERE ClassName = ? AND Id = ?", className, id).ConfigureAwait(false);

            // Returns null when no row matches, and only the first row when several match.
            return result.FirstOrDefault();
        }

        public async Task<List<ISnapshotValue>> GetSnapShotValuesAsync(Guid snapshotId)
        {
            var result = await this._databaseContextService.QueryAsync<SnapshotValue>("Select * FROM SnapshotValue WHERE SnapshotId = ?", snapshotId).ConfigureAwait(false);

            // Cast exposes each SnapshotValue row through ISnapshotValue, and the rows are copied
            // into a new list.
            return result.Cast<ISnapshotValue>().ToList();
        }

        public async Task InsertSnapshotAsync(ISnapshot snapshot, IEnumerable<ISnapshotValue> values)
        {
           
            await this._databaseContextService.InsertAsync(snapshot as Snapshot).ConfigureAwait(false);
            
            // Each value gets its own awaited insert, in enumeration order.
            foreach (var value in values)
            {
                await this._databaseContextService.InsertAsync(value as SnapshotValue).ConfigureAwait(false);
            }
        }

        public async Task DeleteSnapshotAsync(Guid snapshotId)
        {
            // ExecuteScalarAsync is used only to run the DELETE statement, and its result is
            // ignored.
            await this._databaseContextService.ExecuteScalarAsync<SnapshotValue>("DELETE FROM SnapshotValue WHERE SnapshotId = ?", snapshotId).ConfigureAwait(false);
            await this._databaseContextService.ExecuteScalarAsync<Snapshot>("DELETE FROM Snapshot WHERE SnapshotId = ?", snapshotId).ConfigureAwait(false);
        }
    }
}
