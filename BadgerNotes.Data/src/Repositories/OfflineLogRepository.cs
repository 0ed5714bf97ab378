/*
 * Queues activity and exception logs in local tables and hands them back oldest first. Both kinds
 * follow one cycle: rows are written with app, device, network and battery details serialized to
 * JSON and stamped with the current UTC time. They are then read singly or in batches ordered by
 * SavedOn, counted, and deleted entry by entry. BuildOfflineExceptionLog creates an exception log
 * without touching the database, and the log is stored only when passed to InsertExceptionAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Data.Services.Interfaces;
using Priderel.PatientPortal.ServiceModels.Log;
using Newtonsoft.Json;

namespace BadgerNotes.Data.Repositories
{
    public class OfflineLogRepository : IOfflineLogRepository
    {
        private readonly IDatabaseContextService _databaseContextService;

        public OfflineLogRepository(IDatabaseContextService databaseContextService)
        {
            _databaseContextService = databaseContextService;
        }

        #region Activity

        public async Task<IOfflineActivityLog> GetNextActivityAsync()
        {
            // Ordering by SavedOn with LIMIT 1 returns the oldest queued activity, or null when
            // the table is empty.
            var list = await _databaseContextService.QueryAsync<OfflineActivityLog>("SELECT * FROM OfflineActivityLog ORDER BY SavedOn LIMIT 1")
                        .ConfigureAwait(false);
            return list.FirstOrDefault();
        }

        public async Task<List<IOfflineActivityLog>> GetNextActivityBatchAsync(int batchSize) 
        {
            // The batch size is bound to the LIMIT parameter. For example, a batch size of 50 with
            // 120 queued rows returns the 50 oldest. A null result becomes an empty list.
            var list = await _databaseContextService
                             .QueryAsync<OfflineActivityLog>("SELECT * FROM OfflineActivityLog ORDER BY SavedOn LIMIT ?", batchSize)
                             .ConfigureAwait(false);
            return list?.Cast<IOfflineActivityLog>().ToList() ?? new List<IOfflineActivityLog>();
        }

        public async Task InsertActivityAsync(
            Guid activityLogId,
            Guid userId,
            Guid entityId,
            ActivityType activityType,
            string metadata,
            AppInfoModel appInfo,
            DeviceInfoModel deviceInfo,
            NetworkInfoModel networkInfo,
            BatteryInfoModel batteryInfo)
        {
            // TypeNameHandling.Auto lets Newtonsoft.Json write $type metadata for nested values
            // whose runtime type differs from the declared type. The same settings are used for
            // all four info objects.
            var appInfoJson = JsonConvert.SerializeObject(appInfo, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto }); 

            var deviceInfoJson = JsonConvert.SerializeObject(deviceInfo, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
            var networkInfoJson = JsonConvert.SerializeObject(networkInfo, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
            var batteryInfoJson = JsonConvert.SerializeObject(batteryInfo, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });

            // The timestamp is taken in UTC at the moment the entry is created.
            var log = new OfflineActivityLog(activityLogId, userId, entityId, activityType, metadata,
                appInfoJson, deviceInfoJson, networkInfoJson, batteryInfoJson, DateTime.UtcNow);

            await _databaseContextService.InsertAsync(log).ConfigureAwait(false);
        }

        public async Task<bool> AnyActivityAsync(bool excludeActivityTypesRequiringAuth)
        {
            var count = await CountActivityAsync(excludeActivityTypesRequiringAuth).ConfigureAwait(false);
            return count > 0;
        }

        public async Task<int> CountActivityAsync(bool excludeActivityTypesRequiringAuth)
        {
            // The filtered branch loads every row and tests each ActivityType in memory, counting
            // only those that LogHelpers allows to be logged unauthenticated. For example, three
            // rows of which one needs auth give 2. A null query result counts as 0.
            if(excludeActivityTypesRequiringAuth)
            {
                // This is not very clever but should be the most readable and reliable
                // Comparing to an empty GUID can cause problems as the GUIDs are saved as strings which will be different case/type
                var allLogs = await _databaseContextService.QueryAsync<OfflineActivityLog>("SELECT * FROM OfflineActivityLog").ConfigureAwait(false);
                return allLogs?.Count(x => LogHelpers.CanActivityTypeBeLoggedUnauthenticated(x.ActivityType)) ?? 0;
            }
            else
            {
                // Without the filter, the database counts all rows directly.
                return await _databaseContextService.ExecuteScalarAsync<int>("Select Count(Id) FROM OfflineActivityLog").ConfigureAwait(false);
            }
        }

        public async Task DeleteActivitiesAsync(List<IOfflineActivityLog> logs)
        {
            // Entries are deleted one at a time in list order; an exception from any delete stops
            // the loop and leaves the later entries in the table.
            foreach (var log in logs)
            {
                await DeleteActivityAsync(log).ConfigureAwait(false);
            }
        }
        
        public async Task DeleteActivityAsync(IOfflineActivityLog entry)
        {
            // An entry that is not an OfflineActivityLog becomes null through the as cast before
            // it reaches DeleteAsync.
            await _databaseContextService.DeleteAsync(entry as OfflineActivityLog).ConfigureAwait(false);
        }

        #endregion

        #region Exception

        public IOfflineExceptionLog BuildOfflineExceptionLog(
            Guid exceptionLogId,
            Guid userId,
            Guid entityId,
            string description,
            Exception exception,
            AppInfoModel appInfo,
            DeviceInfoModel deviceInfo,
            NetworkInfoModel networkInfo,
            BatteryInfoModel batteryInfo)
        {
            var appInfoJson = JsonConvert.SerializeObject(appInfo,  new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
            var deviceInfoJson = JsonConvert.SerializeObject(deviceInfo, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
            var networkInfoJson = JsonConvert.SerializeObject(networkInfo, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
            var batteryInfoJson = JsonConvert.SerializeObject(batteryInfo, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });

            // A null exception gives a null message and stack trace instead of throwing. Nothing
            // is written until InsertExceptionAsync is called with the result.
            return new OfflineExceptionLog(
                    exceptionLogId, userId, entityId, description, exception?.Message, exception?.StackTrace,
                    appInfoJson, deviceInfoJson, networkInfoJson, batteryInfoJson, DateTime.UtcNow);
        }

        public async Task<IOfflineExceptionLog> GetNextExceptionAsync()
        {
            // Returns the oldest exception by SavedOn, or null when none are queued.
            var list = await _databaseContextService.QueryAsync<OfflineExceptionLog>("SELECT * FROM OfflineExceptionLog ORDER BY SavedOn LIMIT 1")
                             .ConfigureAwait(false);
            return list.FirstOrDefault();
        }

        public async Task<List<IOfflineExceptionLog>> GetNextExceptionBatchAsync(int batchSize)
        {
            var list = await _databaseContextService
                .QueryAsync<OfflineExceptionLog>("SELECT * FROM OfflineExceptionLog ORDER BY SavedOn LIMIT ?", batchSize)
                .ConfigureAwait(false);
            // Batching works as in the activity log: the LIMIT takes the batch size, and a null
            // result becomes an empty list.
            return list?.Cast<IOfflineExceptionLog>().ToList() ?? new List<IOfflineExceptionLog>();
        }

        public async Task InsertExceptionAsync(IOfflineExceptionLog log)
        {
            // A log built by BuildOfflineExceptionLog is an OfflineExceptionLog, so the cast keeps
            // it; any other implementation becomes null.
            await _databaseContextService.InsertAsync(log as OfflineExceptionLog).ConfigureAwait(false);
        }

        public async Task<bool> AnyExceptionsAsync()
        {
            var count = await CountExceptionsAsync().ConfigureAwait(false);
            return count > 0;
        }

        public async Task<int> CountExceptionsAsync()
        {
            // Unlike the activity count, there is no filter for unauthenticated logging, so every
            // row counts.
            return await _databaseContextService.ExecuteScalarAsync<int>("Select Count(Id) FROM OfflineExceptionLog").ConfigureAwait(false);
        }

        public async Task DeleteExceptionsAsync(List<IOfflineExceptionLog> logs)
        {
            // Deletes run one after another, so a failure partway through leaves the remaining
            // exceptions queued.
            foreach (var log in logs)
            {
                await DeleteExceptionAsync(log).ConfigureAwait(false);
            }
        }

        public async Task DeleteExceptionAsync(IOfflineExceptionLog entry)
        {
            await _databaseContextService.DeleteAsync(entry as OfflineExceptionLog);
        }

        #endregion
    }
}
