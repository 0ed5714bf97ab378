/*
 * Declares storage of snapshots found by class name and id, with their values stored and read by
 * the snapshot's Guid.
 */
using BadgerNotes.Data.Models.Interfaces;

namespace BadgerNotes.Data.Repositories.Interfaces
{
    public interface ISnapshotRepository
    {
        Task<ISnapshot?> GetSnapShotAsync(string className, string id);
        Task<List<ISnapshotValue>> GetSnapShotValuesAsync(Guid snapshotId);
        Task InsertSnapshotAsync(ISnapshot snapshot, IEnumerable<ISnapshotValue> values);

        Task DeleteSnapshotAsync(Guid snapshotId);
    }
}
