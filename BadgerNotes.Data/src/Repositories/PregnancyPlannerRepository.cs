/*
 * Caches pregnancy planner data for each entity in two forms. Overview models are serialised to
 * JSON under a key built from the entity id and entry number, and diary entry text is stored per
 * pregnancy and entry number. Both upserts check for an existing row with a count query, then
 * update or insert, with no lock spanning the check and the write. Single-item reads return the
 * first matching row, or null when there is none. GetOverviewModelJSON returns every overview
 * stored for an entity.
 */
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Data.Services.Interfaces;
using Priderel.PatientPortal.ServiceModels.PregnancyPlanner;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BadgerNotes.Data.Repositories
{
    public class PregnancyPlannerRepository : IPregnancyPlannerRepository
    {
        private readonly IDatabaseContextService _databaseContextService;

        public PregnancyPlannerRepository(IDatabaseContextService databaseContextService)
        {
            _databaseContextService = databaseContextService;
        }

        /// <summary>
        /// The primary key is the entity id's text followed directly by the entry number. For
        /// example, entry 12 appends "12" to the 36-character GUID string. Because that GUID text
        /// has a fixed length, two different (entity, entry) pairs cannot produce the same key.
        /// </summary>
        public async Task UpsertOverviewModelAsync(int entryNumberKey, Guid entityId, OverviewModel overviewModel)
        {
            var serialized = JsonConvert.SerializeObject(overviewModel);

            var pregnancyPlannerOverview = new PregnancyPlannerOverview()
            {
                PrimaryKey = entityId.ToString() + entryNumberKey,
                EntryNumberKey = entryNumberKey,
                EntityId = entityId,
                OverviewJson = serialized
            };

            // Existence is checked on the EntryNumberKey and EntityId columns, not on PrimaryKey.
            // The update path passes the whole rebuilt row.
            if (await HasOverviewModelAsync(entryNumberKey, entityId))
            {
                await _databaseContextService.UpdateAsync(pregnancyPlannerOverview).ConfigureAwait(false);
            }
            else
            {
                await _databaseContextService.InsertAsync(pregnancyPlannerOverview).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The entry object is written only on the insert path. The update path changes just the
        /// content column through SQL, matched on pregnancy id and entry number.
        /// </summary>
        public async Task UpsertDiaryEntryAsync(Guid pregnancyEntityId, int entryNumberKey, string content)
        {
            var entry = new EntryDiary
            {
                PregnancyEntityId = pregnancyEntityId,
                EntryNumberKey = entryNumberKey,
                EntryDiaryContent = content
            };
            if (await HasDiaryEntryAsync(pregnancyEntityId, entryNumberKey))
            {
                // ExecuteScalarAsync runs the UPDATE statement here, and its scalar result is
                // discarded.
                await _databaseContextService.ExecuteScalarAsync<int>("UPDATE EntryDiary SET EntryDiaryContent = ? WHERE PregnancyEntityId = ? AND EntryNumberKey = ?", content, pregnancyEntityId, entryNumberKey);
            }
            else
            {
                await _databaseContextService.InsertAsync(entry).ConfigureAwait(false);
            }
        }

        public async Task<bool> HasOverviewModelAsync(int entryNumberKey, Guid entityId)
        {
            var count = await _databaseContextService.ExecuteScalarAsync<int>("SELECT COUNT(EntityId) FROM PregnancyPlannerOverview WHERE EntryNumberKey = ? AND EntityId = ?", entryNumberKey, entityId);

            return count > 0;
        }

        /// <summary>
        /// Returns the stored row itself through the interface. Parsing the OverviewJson text is
        /// left to the caller.
        /// </summary>
        public async Task<IPregnancyPlannerOverview> GetOverviewModelAsync(int entryNumberKey, Guid entityId)
        {
            var items = await _databaseContextService.QueryAsync<PregnancyPlannerOverview>(
                "SELECT * FROM PregnancyPlannerOverview WHERE EntryNumberKey = ? AND EntityId = ?", entryNumberKey, entityId);

            return items.FirstOrDefault();
        }

        /// <summary>
        /// Rebuilds a DiaryEntryModel from the stored content, passing null as the fourth argument.
        /// Returns null when no entry exists for the pair.
        /// </summary>
        public async Task<DiaryEntryModel> GetOfflineDiaryEntryAsync(Guid pregnancyEntityId, int entryNumberKey)
        {
            var offline = (await _databaseContextService.QueryAsync<EntryDiary>(
                "SELECT * FROM EntryDiary WHERE PregnancyEntityId = ? AND EntryNumberKey = ?", pregnancyEntityId, entryNumberKey)).FirstOrDefault();

            return offline != null ? new DiaryEntryModel(pregnancyEntityId, entryNumberKey, offline.EntryDiaryContent, null) : null;
        }
        /// <summary>
        /// Synchronous: blocks on the query task's Result and exposes the rows through the
        /// interface type. If the service returns a null task, an empty list is returned instead.
        /// </summary>
        public List<IPregnancyPlannerOverview> GetOverviewModelJSON(Guid entityId)
        {
            var overviewsQuery = _databaseContextService.QueryAsync<PregnancyPlannerOverview>(
                "SELECT * FROM PregnancyPlannerOverview WHERE EntityId = ?",
                entityId);

            return overviewsQuery?.Result.Cast<IPregnancyPlannerOverview>().ToList() ?? new List<IPregnancyPlannerOverview>();
        }

        /// <summary>
        /// COUNT(*) counts every matching row, so duplicates still make this true and send the
        /// upsert down the update path.
        /// </summary>
        private async Task<bool> HasDiaryEntryAsync(Guid pregnancyEntityId, int entryNumberKey)
        {
            var count = await _databaseContextService.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM EntryDiary WHERE PregnancyEntityId = ? AND EntryNumberKey = ?", pregnancyEntityId, entryNumberKey);

            return count > 0;
        }

    }
}
