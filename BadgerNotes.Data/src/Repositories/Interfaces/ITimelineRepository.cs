using BadgerNotes.Data.Models.Interfaces;
using Priderel.PatientPortal.ServiceModels.Diary;
using Priderel.PatientPortal.ServiceModels.Image;
using Priderel.PatientPortal.ServiceModels.Timeline;

namespace BadgerNotes.Data.Repositories.Interfaces
{
    /// <summary>
    /// Timelines and their images cached per timeline or pregnancy.
    /// </summary>
    public interface ITimelineRepository
    {
        /// <summary>
        ///     Creates or Updates A Timeline
        /// </summary>
        /// <param name="timelineId"></param>
        /// <param name="timelineModel"></param>
        /// <returns></returns>
        Task UpsertTimelineModelAsync(Guid timelineId, TimelineModel timelineModel);

        /// <summary>
        ///     For Retrieving an offline timeline for a mother
        /// </summary>
        /// <param name="timelineId"></param>
        /// <returns></returns>
        Task<TimelineModel?> GetTimelineModelAsync(Guid timelineId);

        /// <summary>
        ///     Retrieve an offline image             
        /// </summary>
        /// <param name="pregnancyEntityId"></param>
        /// <param name="linkedEntityId"></param>
        /// <param name="entryNumberKey"></param>
        /// <param name="timelineType"></param>
        /// <param name="imgType"></param>
        /// <returns></returns>
        Task<IEntryImage?> GetImageAsync(Guid pregnancyEntityId, Guid linkedEntityId, int entryNumberKey, TimelineType timelineType, NoteImageType imgType);

        /// <summary>
        ///     Creates Or Updates an image for a timeline or diary entry
        /// </summary>
        /// <param name="pregnancyEntityId"></param>
        /// <param name="linkedEntityId"></param>
        /// <param name="entryNumberKey"></param>
        /// <param name="timelineType"></param>
        /// <param name="timelineImage"></param>
        /// <param name="imgType"></param>
        Task UpsertImageAsync(Guid pregnancyEntityId, Guid linkedEntityId, int entryNumberKey, TimelineType timelineType, TimelineImage timelineImage, NoteImageType imgType);

        /// <summary>
        ///     Removes a version of an image
        /// </summary>
        /// <param name="pregnancyEntityId"></param>
        /// <param name="linkedEntityId"></param>
        /// <param name="entryNumberKey"></param>
        /// <param name="timelineType"></param>
        /// <param name="imgType"></param>
        Task DeleteImageVersionAsync(Guid pregnancyEntityId, Guid linkedEntityId, int entryNumberKey,
            TimelineType timelineType, NoteImageType imgType);

        /// <summary>
        ///     Remove all versions of an image
        /// </summary>
        /// <param name="pregnancyEntityId"></param>
        /// <param name="linkedEntityId"></param>
        /// <param name="entryNumberKey"></param>
        /// <param name="timelineType"></param>
        Task DeleteAllImageVersionsAsync(Guid pregnancyEntityId, Guid linkedEntityId, int entryNumberKey,
            TimelineType timelineType);

        /// <summary>
        /// Returns null when nothing is stored for the timeline.
        /// </summary>
        Task<List<Guid>?> GetRecommendedReadingAsync(Guid timelineId);
    }
}
