/*
 * Caches a pregnancy's babies and their timeline overview entries in the Baby and BabyOverview
 * tables. Each upsert first asks a COUNT query whether a matching row exists. It then sends a
 * freshly built row to UpdateAsync or InsertAsync, so an update writes the incoming values rather
 * than merging with what was stored. Reads query by pregnancy id and hand the rows back as
 * service-layer models.
 */
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Repositories.Interfaces;
using Serializer = Newtonsoft.Json.JsonConvert;

namespace BadgerNotes.Data.Repositories;

public class BabyRepository : IBabyRepository
{
    private readonly Services.Interfaces.IDatabaseContextService _databaseContextService;

    public BabyRepository(Services.Interfaces.IDatabaseContextService databaseContextService)
        => _databaseContextService = databaseContextService;

    public async Task UpsertBabyAsync(Guid pregnancyEntityId, Priderel.PatientPortal.ServiceModels.BabiesTimeline.BabyModel baby)
    {
        // The row is built from the incoming model, not loaded from the table, so the update
        // writes exactly these values against the row's primary key.
        var offline = new Baby()
        {
            PregnancyEntityId = pregnancyEntityId,
            BabyEntityId = baby.BabyEntityId,
            BabyDiaryEntityId = baby.BabyDiaryEntityId,
            BabyFirstname = baby.BabyFirstname
        };

        // Existence is judged by pregnancy id and baby id together, so the same baby under another
        // pregnancy counts as absent and is inserted.
        if (await HasBabyAsync(pregnancyEntityId, baby.BabyEntityId))
        {
            await _databaseContextService.UpdateAsync(offline).ConfigureAwait(false);
        }
        else
        {
            await _databaseContextService.InsertAsync(offline).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Returns an empty list, not null, when the pregnancy has no cached babies. Only the entity
    /// id, diary id and first name are stored and returned.
    /// </summary>
    public async Task<List<Priderel.PatientPortal.ServiceModels.BabiesTimeline.BabyModel>> GetBabiesAsync(Guid pregnancyEntityId)
    {
        var response = new List<Priderel.PatientPortal.ServiceModels.BabiesTimeline.BabyModel>();

        var baby = await _databaseContextService
            .QueryAsync<Baby>("SELECT * FROM Baby WHERE PregnancyEntityId = ?", pregnancyEntityId)
            .ConfigureAwait(false);

        foreach (var x in baby)
        {
            response.Add(new Priderel.PatientPortal.ServiceModels.BabiesTimeline.BabyModel
            {
                BabyEntityId = x.BabyEntityId,
                BabyDiaryEntityId = x.BabyDiaryEntityId,
                BabyFirstname = x.BabyFirstname
            });
        }

        return response;
    }

    public async Task UpsertOverviewModelAsync(Guid pregnancyEntityId, Guid linkedEntityId, int entryNumberKey,
        Priderel.PatientPortal.ServiceModels.BabiesTimeline.BabiesContentModel babiesContentModel)
    {
        // The check uses the parameters, while the row below takes its EntryNumberKey column from
        // the content model.
        var exists = await HasOverviewModelAsync(pregnancyEntityId, linkedEntityId, entryNumberKey).ConfigureAwait(false);

        var offlineEntity = new BabyOverview
        {
            BabyOverviewPrimaryKey = $"{linkedEntityId}{entryNumberKey}",
            PregnancyEntityId = pregnancyEntityId,
            LinkedEntityId = linkedEntityId,
            EntryNumberKey = babiesContentModel.EntryNumberKey,
            EntryNumberDisplay = babiesContentModel.EntryNumberDisplay,
            DayOfLifeText = babiesContentModel.DayOfLifeText,
            FirstName = babiesContentModel.FirstName,
            Surname = babiesContentModel.Surname,
            BornOnText = babiesContentModel.BornOnText,
            UnitLocationText = babiesContentModel.UnitLocationText,
            SummaryTitle = babiesContentModel.SummaryTitle,
            Summary = babiesContentModel.Summary,
            SummaryUrl = babiesContentModel.SummaryURL,
            SummaryUrlLinkText = babiesContentModel.SummaryURLLinkText,
            ShowBabyDiary = babiesContentModel.ShowBabyDiary,
            ShowBabyDiaryReports = babiesContentModel.ShowBabyDiaryReports,
            EntryImageUploadTime = babiesContentModel.EntryImageUploadTime
        };

        if (exists)
        {
            await _databaseContextService.UpdateAsync(offlineEntity).ConfigureAwait(false);
        }
        else
        {
            await _databaseContextService.InsertAsync(offlineEntity).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// The COUNT is above zero whenever at least one row matches all three values, so duplicate
    /// rows still give true.
    /// </summary>
    public async Task<bool> HasOverviewModelAsync(Guid pregnancyEntityId, Guid linkedEntityId, int entryNumberKey)
        => await _databaseContextService.ExecuteScalarAsync<int>(
            "SELECT COUNT(LinkedEntityId) FROM BabyOverview WHERE PregnancyEntityId = ? " +
            "AND LinkedEntityId = ? AND EntryNumberKey = ?",
            pregnancyEntityId, linkedEntityId, entryNumberKey).ConfigureAwait(false) > 0;

    /// <summary>
    /// The linkedEntityId argument is matched against the BabyEntityId column.
    /// </summary>
    public async Task<bool> HasBabyAsync(Guid pregnancyEntityId, Guid linkedEntityId)
        => await _databaseContextService.ExecuteScalarAsync<int>(
            "SELECT COUNT(BabyEntityId) FROM Baby WHERE PregnancyEntityId = ? " +
            "AND BabyEntityId = ?",
            pregnancyEntityId, linkedEntityId).ConfigureAwait(false) > 0;

    /// <summary>
    /// Reads BabyOverview rows directly into the service model type. FirstOrDefault gives null when
    /// no row matches all three values.
    /// </summary>
    public async Task<Priderel.PatientPortal.ServiceModels.BabiesTimeline.BabiesContentModel?> GetOverviewModelOfflineAsync(Guid pregnancyEntityId,
        Guid linkedEntityId, int entryNumberKey)
        => (await _databaseContextService.QueryAsync<Priderel.PatientPortal.ServiceModels.BabiesTimeline.BabiesContentModel>(
            "SELECT * FROM BabyOverview WHERE PregnancyEntityId = ? " +
            "AND LinkedEntityId = ? AND EntryNumberKey = ?",
            pregnancyEntityId, linkedEntityId, entryNumberKey)).FirstOrDefault();
}
