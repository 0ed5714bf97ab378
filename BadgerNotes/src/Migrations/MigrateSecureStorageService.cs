/*
 * Copies a fixed list of secure values from the legacy store into ISecureStorage once, and a
 * "SecureStorageMigration" preference marks completion. MigrateSecureStorageAsync walks the list
 * in order through MigrateItemAsync. The first failure returns false before the legacy store is
 * cleared or the flag is set, so a later call retries every item. When all items pass, the legacy
 * store is cleared and the flag is written, and later calls return true without touching either
 * store.
 */
using BadgerNotes.Services.Core.Interfaces;
using Priderel.Shared.Mobile.Framework.EventTracker;
using Priderel.Shared.Mobile.Framework.EventTracker.Enums;
using BadgerNotes.Migrations.Helpers;
using Microsoft.Maui.Storage;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BadgerNotes.Migrations
{
    public class MigrateSecureStorageService : IMigrateSecureStorageService
    {
        private readonly IEventTrackerService _eventTrackerService;
        private readonly ILogService _logService;
        private readonly ILegacySecureStorage _legacySecureStorage;
        private readonly IPreferences _preferences;
        private readonly ISecureStorage _secureStorage;

        public MigrateSecureStorageService(IEventTrackerService eventTrackerService, ILogService logService, ILegacySecureStorage legacySecureStorage, IPreferences preferences, ISecureStorage secureStorage)
        {
            _eventTrackerService = eventTrackerService;
            _logService = logService;
            _legacySecureStorage = legacySecureStorage;
            _preferences = preferences;
            _secureStorage = secureStorage;
        }

        public async Task<bool> MigrateSecureStorageAsync()
        {
            // Any non-null value counts as done; only "true" is ever written.
            var secureStorageMigrationExecuted = _preferences.Get<string>("SecureStorageMigration", null);

            if (secureStorageMigrationExecuted == null)
            {
                var itemNames = new List<string>() { "maternityNotes", "username", "DatabasePassword", "AppUseCount", "LastReviewRequestDate", "InviteId" };

                foreach (var itemName in itemNames)
                {
                    var isMigrated = await MigrateItemAsync(itemName);

                    // Prevent execution of others when an error occurs when migrating an item.
                    if (!isMigrated)
                        return false;
                }

                // Clearing follows all successful copies. If the app stops before the flag is set,
                // the next run reads empty values, treats them as migrated and sets the flag.
                _legacySecureStorage.RemoveAll();

                _preferences.Set("SecureStorageMigration", "true");
            }

            return true;
        }

        private async Task<bool> MigrateItemAsync(string itemName)
        {
            try
            {
                var itemValue = await _legacySecureStorage.GetAsync(itemName);

                // A missing or empty legacy value counts as success, so absent items never block
                // the run.
                if (string.IsNullOrEmpty(itemValue))
                    return true;

                await _secureStorage.SetAsync(itemName, itemValue);
            }
            catch (System.Exception ex)
            {
                var errorMsg = $"Failed to migrate SecureStorage item : {itemName}";
                await _logService.LogExceptionAsync(errorMsg, ex);
                // Failures go both to the log and to analytics. The event is keyed by the message,
                // and the stack trace is a second entry. Returning false instead of rethrowing
                // lets the caller stop.
                _eventTrackerService.SendEvent(AnalyticsEventType.Exception, new Dictionary<string, string>()
                    {
                        { errorMsg, ex.Message },
                        { $"{errorMsg} Stacktrace ", ex.StackTrace }
                    });
                return false;
            }

            return true;
        }
    }
}
