/*
 * Stores timeline data and entry images in the local database through IDatabaseContextService.
 * Each TimelineId has one Timeline row holding the whole TimelineModel as JSON. That row is
 * written by update-or-insert and read back with the DefaultJsonSerializerSettings inherited from
 * RepositoryBase. Images live in EntryImage rows located by five values: pregnancy, linked entity,
 * entry number, timeline type and image type. Recommended reading is taken from the stored
 * timeline rather than from a table of its own.
 */
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Data.Services.Interfaces;
using Priderel.PatientPortal.ServiceModels.Diary;
using Priderel.PatientPortal.ServiceModels.Image;
using Priderel.PatientPortal.ServiceModels.Timeline;
using Newtonsoft.Json;

namespace BadgerNotes.Data.Repositories;

public class TimelineRepository : RepositoryBase, ITimelineRepository
{
    private readonly IDatabaseContextService _databaseContextService;

    public TimelineRepository(IDatabaseContextService databaseContextService)
    {
        _databaseContextService = databaseContextService;
    }

    #region Timeline

    /// <summary>
    /// Upserts Timeline model
    /// </summary>
    public async Task UpsertTimelineModelAsync(Guid timelineId, TimelineModel timelineModel)
    {
        // The existence check runs first, so a timeline already stored under this id is updated
        // rather than inserted a second time.
        var hasTimeline = await HasTimelineAsync(timelineId);
        // TimelineJson is written with JsonConvert's default settings, while GetTimelineModelAsync
        // reads it with DefaultJsonSerializerSettings.
        var timeline = new Timeline()
        {
            TimelineId = timelineId,
            TimelineJson = JsonConvert.SerializeObject(timelineModel)
        };
        if (hasTimeline)
        {
            await _databaseContextService.UpdateAsync(timeline);
        }
        else
        {
            await _databaseContextService.InsertAsync(timeline);
        }
    }


    /// <summary>
    /// Determines if timeline json exists for given id
    /// </summary>
    /// <param name="timelineId">timelineId</param>
    private async Task<bool> HasTimelineAsync(Guid timelineId)
    {
        // COUNT over the id column gives zero or more, and any positive count means the timeline
        // exists.
        return await _databaseContextService.ExecuteScalarAsync<int>("SELECT COUNT(TimelineId) FROM Timeline WHERE TimelineId=?", timelineId) > 0;
    }

    /// <summary>
    /// Get TimelineModel 
    /// </summary>
    /// <param name="timelineId">timelineId</param>
    /// <returns>TimelineModel</returns>
    public async Task<TimelineModel?> GetTimelineModelAsync(Guid timelineId)
    {
        var offlineTimeline = (await _databaseContextService.QueryAsync<Timeline>("SELECT * FROM Timeline WHERE TimelineId = ?", timelineId))?.FirstOrDefault();

        // When no row exists for the id, the method returns null instead of deserializing.
        if (offlineTimeline == null)
        {
            return null;
        }

        return JsonConvert.DeserializeObject<TimelineModel>(offlineTimeline.TimelineJson, DefaultJsonSerializerSettings);
    }

    #endregion

    #region Timeline Image
    /// <summary>
    /// Get Timeline Image from EntryImage table in database.
    /// </summary>
    public async Task<IEntryImage> GetImageAsync(Guid pregnancyEntityId, Guid linkedEntityId, int entryNumberKey, TimelineType timelineType, NoteImageType imgType)
    {
        // All five values must match; FirstOrDefault gives null when nothing matches and only the
        // first row when several do.
        return (await _databaseContextService.QueryAsync<EntryImage>("SELECT * FROM EntryImage WHERE PregnancyEntityId = ? AND LinkedEntityId = ? AND EntryNumberKey = ? AND TimelineType = ? AND ImageType = ?",
            pregnancyEntityId, linkedEntityId, entryNumberKey, timelineType, imgType)).FirstOrDefault();
    }

    /// <summary>
    /// Upserts Timeline Image to EntryImage table
    /// </summary>
    public async Task UpsertImageAsync(Guid pregnancyEntityId, Guid linkedEntityId, int entryNumberKey, TimelineType timelineType, TimelineImage timelineImage, NoteImageType imgType)
    {
        // InsertedOn is read by casting the image to TimelineImageMetadata and is stored as
        // ImageSavedOnUtc.
        var blob = new EntryImage()
        {
            PregnancyEntityId = pregnancyEntityId,
            LinkedEntityId = linkedEntityId,
            EntryNumberKey = entryNumberKey,
            TimelineType= timelineType,
            FormatAlias = timelineImage.FormatAlias,
            MimeType = timelineImage.MimeType,
            ImageSavedOnUtc = ((TimelineImageMetadata)timelineImage).InsertedOn,
            ImageData = timelineImage.ImageData,
            ImageType = imgType
        };

        var imageExists = await HasEntryImageAsync(pregnancyEntityId, linkedEntityId, entryNumberKey, timelineType, imgType);

        // Rows already stored under the same five values are deleted before the insert, so calling
        // this twice for one key leaves a single row rather than duplicates.
        if (imageExists)
        {
            await DeleteImageVersionAsync(pregnancyEntityId, linkedEntityId, entryNumberKey, timelineType, imgType);
        }
        
        await _databaseContextService.InsertAsync(blob);
    }

    /// <summary>
    /// Delete an Image in EntryImage table
    /// </summary>
    public async Task DeleteImageVersionAsync(Guid pregnancyEntityId, Guid linkedEntityId, int entryNumberKey, TimelineType timelineType, NoteImageType imgType)
    {
        // Removes every row that matches all five values, so other image types of the same entry
        // are kept.
        await _databaseContextService.ExecuteScalarAsync<int>("Delete from EntryImage WHERE PregnancyEntityId = ? AND LinkedEntityId = ? AND EntryNumberKey = ? AND TimelineType = ? AND ImageType = ?", pregnancyEntityId, linkedEntityId, entryNumberKey, timelineType, imgType);
    }

    /// <summary>
    /// Delete all Images in EntryImage table based on TimelineType
    /// </summary>
    public async Task DeleteAllImageVersionsAsync(Guid pregnancyEntityId, Guid linkedEntityId, int entryNumberKey, TimelineType timelineType)
    {
        // ImageType is left out of the filter, so every image type stored for the entry is
        // removed; for example, two rows that differ only in ImageType are both deleted.
        await _databaseContextService.ExecuteScalarAsync<int>("Delete from EntryImage WHERE PregnancyEntityId = ? AND LinkedEntityId = ? AND EntryNumberKey = ? AND TimelineType = ?", pregnancyEntityId, linkedEntityId, entryNumberKey, timelineType);
    }

    #endregion

    #region Recommended Reading
    /// <summary>
    /// Return recommended reading guids
    /// </summary>
    public async Task<List<Guid>?> GetRecommendedReadingAsync(Guid timelineId)
    {
        // Loads and deserializes the whole timeline; null is returned both when no timeline is
        // stored and when RecommendedLeaflets is null.
        var timelineModel = await GetTimelineModelAsync(timelineId);
        return timelineModel?.RecommendedLeaflets;
    }

    #endregion


    /// <summary>
    /// Check if EntryImage table contains an Image based on parameters
    /// </summary>
    private async Task<bool> HasEntryImageAsync(Guid pregnancyEntityId, Guid linkedEntityId, int entryNumberKey, TimelineType timelineType, NoteImageType imgType)
    {
        // Uses the same five-part filter as DeleteImageVersionAsync, and a count above zero means
        // a matching image exists.
        return await _databaseContextService.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM EntryImage WHERE PregnancyEntityId = ? AND LinkedEntityId = ? AND EntryNumberKey = ? AND TimelineType = ? AND ImageType = ?", 
            pregnancyEntityId, linkedEntityId,  entryNumberKey, timelineType, imgType) > 0;
    }
}
