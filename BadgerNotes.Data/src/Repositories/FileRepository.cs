/*
 * Stores file bytes in the OfflineFile table, keyed by a string, through the injected database
 * context service. Reads take the first row for a key. UpdateOfflineFileAsync checks for the key,
 * deletes any rows that have it and then inserts a fresh row, so it serves both to add a file and
 * to replace one.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Data.Services.Interfaces;
using Priderel.PatientPortal.ServiceModels.Core.FileModel;

namespace BadgerNotes.Data.Repositories
{
    public class FileRepository : IFileRepository
    {
        private readonly IDatabaseContextService _databaseContextService;

        public FileRepository(IDatabaseContextService databaseContextService)
        {
            _databaseContextService = databaseContextService;
        }

        public async Task<IOfflineFile> GetOfflineFileAsync(string key)
        {
            var list = await _databaseContextService.QueryAsync<OfflineFile>("SELECT * FROM OfflineFile where Key = ?", key);
            // Returns null when no row has the key.
            return list.FirstOrDefault();
        }

        public async Task<bool> HasFileAsync(string key)
        {
            var count = await _databaseContextService.ExecuteScalarAsync<int>("Select Count(*) FROM OfflineFile WHERE Key = ?", key);
            return count > 0;
        }

        public async Task DeleteOfflineFileAsync(string key)
        {
            await _databaseContextService.ExecuteScalarAsync<int>("DELETE FROM OfflineFile WHERE Key = ?", key);
        }

        public async Task DeleteAllOfflineFilesAsync()
        {
            await _databaseContextService.ExecuteAsync("DELETE FROM OfflineFile");
        }

        public async Task UpdateOfflineFileAsync(string key, FileModel fileModel)
        {
            // Removing every row with the key first means the insert below leaves one row for that
            // key, with InsertedOn set to the current UTC time.
            var hasKey = await HasFileAsync(key);

            if (hasKey)
            {
                await DeleteOfflineFileAsync(key);
            }

            _databaseContextService.Insert(new OfflineFile
            {
                Key = key,
                Bytes = fileModel.Bytes,
                Filename = fileModel.Filename,
                InsertedOn = DateTime.UtcNow
            });
        }
    }
}
