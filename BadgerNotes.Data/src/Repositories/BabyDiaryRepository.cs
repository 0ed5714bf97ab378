/*
 * Keeps one diary per baby in the OfflineDiary table, keyed by the baby's entity id, and reads a
 * single day back out of it. The upsert first looks for an existing row. If it finds one it
 * updates that row in place, and otherwise it builds a new row; both paths stamp local time into
 * UpdatedOn. The day lookup loads the stored row, deserialises its DiaryJson with Newtonsoft.Json
 * and searches the resulting day list.
 */
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Repositories.Interfaces;
using Serializer = Newtonsoft.Json.JsonConvert;

namespace BadgerNotes.Data.Repositories;

public class BabyDiaryRepository : IBabyDiaryRepository
{
    private readonly Services.Interfaces.IDatabaseContextService _databaseContextService;

    public BabyDiaryRepository(Services.Interfaces.IDatabaseContextService databaseContextService)
        => _databaseContextService = databaseContextService;

    public async Task UpsertOfflineDiaryAsync(Guid babyEntityId, Priderel.PatientPortal.ServiceModels.Diary.Diary diary)
    {
        // Only the first row with this EntityId is used, so a single row per baby is what the
        // upsert keeps up to date.
        var offlineDiary = await GetOfflineDiaryAsync(babyEntityId).ConfigureAwait(false);

        if (offlineDiary != null)
        {
            offlineDiary.Diary = diary;
            offlineDiary.UpdatedOn = DateTime.Now;
            await _databaseContextService.UpdateAsync(offlineDiary).ConfigureAwait(false);
        }
        else
        {
            var newOfflineDiary = OnlineDiaryToOfflineDiary(babyEntityId, diary);
            await _databaseContextService.InsertAsync(newOfflineDiary).ConfigureAwait(false);
        }
    }

    public async Task<Priderel.PatientPortal.ServiceModels.Diary.DiaryDay?> GetOfflineDiaryForDay(Guid babyEntityId, DateTime entryStartDateUtc, DateTime entryEndDateUtc)
    {
        var offlineDiary = (await _databaseContextService
            .QueryAsync<OfflineDiary>("SELECT * FROM OfflineDiary where EntityId = ?", babyEntityId)
            .ConfigureAwait(false)).FirstOrDefault();

        // Both bounds are exclusive: with a start of 00:00 and an end of 23:59, a DiaryDay whose
        // Day equals either value is not returned. Null comes back when there is no stored row or
        // no day falls inside the range.
        return offlineDiary == null ? null : 
            Serializer.DeserializeObject<Priderel.PatientPortal.ServiceModels.Diary.Diary>(offlineDiary.DiaryJson)
            .DiaryDays
            .Find(x => x.Day < entryEndDateUtc && x.Day > entryStartDateUtc);
    }

    private async Task<OfflineDiary?> GetOfflineDiaryAsync(Guid babyEntityId)
        => (await _databaseContextService
            .QueryAsync<OfflineDiary>("SELECT * FROM OfflineDiary where EntityId = ?", babyEntityId)
            .ConfigureAwait(false)).FirstOrDefault();

    private OfflineDiary OnlineDiaryToOfflineDiary(Guid babyEntityId, Priderel.PatientPortal.ServiceModels.Diary.Diary online)
        => new()
        {
            Diary = online,
            EntityId = babyEntityId,
            UpdatedOn = DateTime.Now
        };
}
