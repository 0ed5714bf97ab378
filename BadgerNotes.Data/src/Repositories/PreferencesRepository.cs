/*
 * Stores and reads two kinds of per-pregnancy preference rows, care-location settings and the
 * mother's settings, through the injected database context service, keyed by the pregnancy entity
 * id. The static ConvertOnlineToOffline overloads map service models to stored rows, and
 * ConvertOfflineToOnline maps them back. The care-location mapping packs four id lists into JSON
 * text columns and unpacks them on read. Both upserts convert first, then take the shared static
 * semaphore, count existing rows for the id, update or insert, and release the semaphore in a
 * finally block. GetOfflinePreferencesAsync reads both kinds in sequence and bundles them into one
 * PreferencesContainer.
 */
using Priderel.PatientPortal.ServiceModels.CareLocationLocalPreferences;
using BadgerNotes.Data.Models.Dal;
using System;
using System.Threading;
using System.Linq;
using System.Threading.Tasks;
using Priderel.PatientPortal.ServiceModels.Preferences.MaternityNotes;
using Newtonsoft.Json;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Data.Services.Interfaces;

namespace BadgerNotes.Data.Repositories
{
    public class PreferencesRepository : IPreferencesRepository
    {
        private readonly IDatabaseContextService _databaseContextService;

        // Pages that load together (the main tabs, the PIN's next step) upsert the same record's
        // preferences at once: one upsert at a time, so two never both find no row and insert it.
        private static readonly SemaphoreSlim Upserting = new(1, 1);

        public PreferencesRepository(IDatabaseContextService databaseContextService)
        {
            _databaseContextService = databaseContextService;
        }

        /// <summary>
        /// Conversion happens before the wait, so the semaphore is held only for the existence
        /// check and the write. careLocation must not be null: the converter returns null for it,
        /// and the check then reads PregnancyEntityId from that result.
        /// </summary>
        public async Task UpsertCareLocationPreferencesAsync(CareLocationLocalPreferencesModel careLocation, Guid pregnancyEntityId)
        {
            CareLocationPreferences offlineItem = ConvertOnlineToOffline(careLocation, pregnancyEntityId);

            await Upserting.WaitAsync().ConfigureAwait(false);
            try
            {
                // HasCareLocationPreferences waits synchronously on its count query. Any count
                // above zero takes the update path.
                if (HasCareLocationPreferences(offlineItem.PregnancyEntityId))
                {
                    // The whole converted row is passed, not only the changed fields.
                    await _databaseContextService.UpdateAsync(offlineItem).ConfigureAwait(false);
                }
                else
                {
                    await _databaseContextService.InsertAsync(offlineItem).ConfigureAwait(false);
                }
            }
            finally
            {
                // Release is in finally so a failed query or write still frees the semaphore.
                // Otherwise every later upsert of either kind would wait on it for good.
                Upserting.Release();
            }
        }

        public async Task UpsertMotherPreferencesAsync(MotherPreferencesModel motherModel, Guid pregnancyEntityId)
        {
            var offlineItem = ConvertOnlineToOffline(motherModel, pregnancyEntityId);

            // This is the same static semaphore as the care-location upsert, so mother and
            // care-location upserts also run one at a time with respect to each other.
            await Upserting.WaitAsync().ConfigureAwait(false);
            try
            {
                // The check keys on the pregnancyEntityId argument rather than on the converted
                // row.
                if (HasMotherPreferences(pregnancyEntityId))
                {
                    await _databaseContextService.UpdateAsync(offlineItem).ConfigureAwait(false);
                }
                else
                {
                    await _databaseContextService.InsertAsync(offlineItem).ConfigureAwait(false);
                }
            }
            finally
            {
                Upserting.Release();
            }
        }

        /// <summary>
        /// Maps the first matching row to the service model. When no row exists for the id, the
        /// converter receives null and returns null.
        /// </summary>
        public async Task<CareLocationLocalPreferencesModel> GetCareLocationPreferencesAsync(Guid pregnancyEntityId)
        {
            var items = await _databaseContextService.QueryAsync<CareLocationPreferences>("SELECT * FROM CareLocationPreferences WHERE PregnancyEntityId = ?", pregnancyEntityId);
            return ConvertOfflineToOnline(items.FirstOrDefault());
        }

        /// <summary>
        /// Mapping that preserves null: a missing row gives a null model. Only the primary language
        /// code is carried over.
        /// </summary>
        public static MotherPreferencesModel ConvertOfflineToOnline(MotherPreferences offline)
        {
            if (offline == null)
            {
                return null;
            }
            return new MotherPreferencesModel(offline.PrimaryLanguageCode);
        }

        /// <summary>
        /// Builds the stored row from the model and stamps it with the pregnancy id passed in. A
        /// null model gives a null row.
        /// </summary>
        public static MotherPreferences ConvertOnlineToOffline(MotherPreferencesModel online, Guid pregnancyEntityId)
        {
            if (online == null)
            {
                return null;
            }
            return new MotherPreferences(pregnancyEntityId, online.PrimaryLanguageCode);
        }

        /// <summary>
        /// Reads care-location preferences, then mother preferences, one after the other. Either
        /// part is passed to the container as null when its row is missing.
        /// </summary>
        public async Task<PreferencesContainer> GetOfflinePreferencesAsync(Guid pregnancyEntityId)
        {
            var careLocationPreferences = await GetCareLocationPreferencesAsync(pregnancyEntityId);
            var motherPreferences = await GetMotherPreferencesAsync(pregnancyEntityId);
            return new PreferencesContainer(careLocationPreferences, motherPreferences);
        }

        /// <summary>
        /// Each list is stored as JSON text in its own column. For example, two ids become a JSON
        /// array string holding two GUID strings, and a null list is stored as the text null. The
        /// model's LeafletReferenceLibraryIds goes into the CarelocationLibraryIds column, and the
        /// reverse mapping reads it back from there.
        /// </summary>
        public static CareLocationPreferences ConvertOnlineToOffline(CareLocationLocalPreferencesModel online, Guid pregnancyEntityId)
        {
            if (online != null)
            {
                return new CareLocationPreferences
                {
                    CareLocationCountry = online.CareLocationCountry,
                    MatNotesEmailRemindersEnabled = online.MatNotesEmailRemindersEnabled,
                    MatNotesFeedbackEnabled = online.MatNotesFeedbackEnabled,
                    MatNotesPrebookingEnabled = online.MatNotesPrebookingEnabled,
                    MatNotesSmsRemindersEnabled = online.MatNotesSmsRemindersEnabled,
                    MatNotesPushNotificationsEnabled = online.MatNotesPushNotificationsEnabled,
                    PregnancyEntityId = pregnancyEntityId,
                    CarelocationLibraryIds = JsonConvert.SerializeObject(online.LeafletReferenceLibraryIds),
                    StudyLeafletIds = JsonConvert.SerializeObject(online.StudyLeafletIds),
                    AdditionalLeafletIds = JsonConvert.SerializeObject(online.AdditionalLeafletIds),
                    GlossaryLibraryIds = JsonConvert.SerializeObject(online.GlossaryLibraryIds)
                };
            }

            return null;
        }

        /// <summary>
        /// Mirrors GetCareLocationPreferencesAsync for the mother table: the first matching row is
        /// mapped, or null is returned when there is none.
        /// </summary>
        public async Task<MotherPreferencesModel> GetMotherPreferencesAsync(Guid pregnancyEntityId)
        {
            var items = await _databaseContextService.QueryAsync<MotherPreferences>("SELECT * FROM MotherPreferences WHERE PregnancyEntityId = ?", pregnancyEntityId);
            return ConvertOfflineToOnline(items.FirstOrDefault());
        }

        /// <summary>
        /// Reverses the care-location ConvertOnlineToOffline. Each JSON column is parsed back into
        /// a List of Guid, so a column holding the text null comes back as a null list.
        /// </summary>
        private static CareLocationLocalPreferencesModel ConvertOfflineToOnline(CareLocationPreferences offline)
        {
            if (offline != null)
            {
                return new CareLocationLocalPreferencesModel
                {
                    CareLocationCountry = offline.CareLocationCountry,
                    MatNotesEmailRemindersEnabled = offline.MatNotesEmailRemindersEnabled,
                    MatNotesFeedbackEnabled = offline.MatNotesFeedbackEnabled,
                    MatNotesPrebookingEnabled = offline.MatNotesPrebookingEnabled,
                    MatNotesSmsRemindersEnabled = offline.MatNotesSmsRemindersEnabled,
                    MatNotesPushNotificationsEnabled = offline.MatNotesPushNotificationsEnabled,
                    LeafletReferenceLibraryIds = JsonConvert.DeserializeObject<System.Collections.Generic.List<Guid>>(offline.CarelocationLibraryIds),
                    StudyLeafletIds = JsonConvert.DeserializeObject<System.Collections.Generic.List<Guid>>(offline.StudyLeafletIds),
                    AdditionalLeafletIds = JsonConvert.DeserializeObject<System.Collections.Generic.List<Guid>>(offline.AdditionalLeafletIds),
                    GlossaryLibraryIds = JsonConvert.DeserializeObject<System.Collections.Generic.List<Guid>>(offline.GlossaryLibraryIds)
                };
            }

            return null;
        }

        /// <summary>
        /// Waits on the scalar count with Result instead of awaiting it. It is called inside the
        /// semaphore-held section of UpsertMotherPreferencesAsync. Duplicate rows for one id still
        /// give a count above zero and so take the update path.
        /// </summary>
        private bool HasMotherPreferences(Guid entityId)
        {
            var count = _databaseContextService.ExecuteScalarAsync<int>("SELECT COUNT(PregnancyEntityId) FROM MotherPreferences WHERE PregnancyEntityId = ?", entityId).Result;

            return count > 0;
        }

        /// <summary>
        /// Same count-based check as HasMotherPreferences, against the care-location table.
        /// </summary>
        private bool HasCareLocationPreferences(Guid entityId)
        {
            var count = _databaseContextService.ExecuteScalarAsync<int>("SELECT COUNT(PregnancyEntityId) FROM CareLocationPreferences WHERE PregnancyEntityId = ?", entityId).Result;

            return count > 0;
        }
    }
}
