using BadgerNotes.Data.Models.Interfaces;
using Priderel.PatientPortal.ServiceModels.Timeline;

namespace BadgerNotes.Services.Interfaces;

/// <summary>
/// Contract for timeline data and per-entry images. Each entry is addressed by pregnancy entity,
/// linked entity, pregnancy number and timeline type, and the same four values must match across
/// download, update and delete. imageSavedOnUtc may be null, and requestFullSize picks the large or
/// small image.
/// </summary>
public interface ITimelineService
{
  /// <summary>
  /// Downloads the timeline image for a given timeline entry
  /// </summary>
  /// <param name="entityId">The entity id of the user</param>
  /// <param name="entryNumberKey">the entry number of the pregnancy we want to get the timeline entry for</param>
  /// <param name="imageSavedOnUtc">The date the image was last saved on the server</param>
  /// <param name="requestFullSize">Whether we want the small or large version of the image</param>
  /// <param name="timelineType">The type of timeline we're wanting an image for (i.e. weekly or antenatal milestone/child development)</param> 
  /// <param name="cancellationToken">Cancellation token which will cancel the request.</param>
  Task<IEntryImage?> DownloadTimelineImageAsync(Guid entityId, Guid linkedEntityId, int entryNumberKey, TimelineType timelineType, DateTime? imageSavedOnUtc,
    bool requestFullSize, CancellationToken cancellationToken);

  /// <summary>
  /// Deletes an image for a given timeline entry
  /// </summary>
  /// <param name="pregnancyEntityId">The EntityId of the woman you wish to retrieve data for. This should be the EntityId where <see cref="Priderel.PatientPortal.ServiceModels.User.UserModel.IsPregnant"/> is true.</param>
  /// <param name="linkedEntityId">The EntityId of the Patient to which the timeline entry is linked.</param>
  /// <param name="entryNumberKey">The pregnancy number you wish to retrieve data for. This is the value of <see cref="PregnancyEntity.ActiveNumber"/>.</param>
  /// <param name="timelineType">The related <see cref="TimelineType"/>.</param>
  /// <param name="cancellationToken">Cancellation token which will cancel the request.</param>
  Task<bool> DeleteImageAsync(Guid pregnancyEntityId, Guid linkedEntityId, int entryNumberKey, TimelineType timelineType, 
    CancellationToken cancellationToken);

  /// <summary>
  /// Updates an image for a given timeline entry
  /// </summary>
  /// <param name="pregnancyEntityId">The EntityId of the woman you wish to retrieve data for. This should be the EntityId where <see cref="Priderel.PatientPortal.ServiceModels.User.UserModel.IsPregnant"/> is true.</param>
  /// <param name="linkedEntityId">The EntityId of the Patient to which the timeline entry is linked.</param>
  /// <param name="entryNumberKey">The pregnancy number you wish to retrieve data for. This is the value of <see cref="PregnancyEntity.ActiveNumber"/>.</param>
  /// <param name="imageData">The image data.</param>
  /// <param name="timelineType">The related <see cref="TimelineType"/>.</param>
  /// <param name="cancellationToken">Cancellation token which will cancel the request.</param>
  Task<bool> UpdateImageAsync(Guid pregnancyEntityId, Guid linkedEntityId, int entryNumberKey, byte[] imageData, TimelineType timelineType,
    CancellationToken cancellationToken);

  /// <summary>
  /// Reads a timeline already stored on the device by its timeline id; returns null when none is
  /// held.
  /// </summary>
  Task<TimelineModel?> GetOfflineTimelineAsync(Guid timelineId);
  /// <summary>
  /// Fetches the timeline for the given pregnancy, linked entity and type; it returns no model, so
  /// read the result back with GetOfflineTimelineAsync.
  /// </summary>
  Task DownloadTimelineAsync(Guid pregnancyEntityId, Guid linkedEntityId, TimelineType timelineType, CancellationToken cancellationToken);
  /// <summary>
  /// Returns the recommended reading ids for a stored timeline, or null when there are none to
  /// give.
  /// </summary>
  Task<List<Guid>?> GetRecommendedReadingAsync(Guid timelineId);
}
