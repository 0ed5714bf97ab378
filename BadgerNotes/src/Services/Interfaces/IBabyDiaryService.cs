/*
 * DownloadDiaryAsync returns no data, so diary days are read separately through
 * GetOfflineDiaryForDayAsync, bounded by UTC start and end times. Day and image results are
 * nullable.
 */
using Priderel.PatientPortal.ServiceModels.Diary;

namespace BadgerNotes.Services.Interfaces;

public interface IBabyDiaryService
{
    Task DownloadDiaryAsync(Guid pregnancyEntityId, Guid babyEntityId, CancellationToken cancellationToken);

    Task<DiaryDay?> GetOfflineDiaryForDayAsync(Guid pregnancyEntityId, Guid babyEntityId, DateTime entryStartTimeUtc, DateTime entryEndTimeUtc, CancellationToken cancellationToken);

    Task<string?> GetBabyDiaryImage(Guid babyDiaryEntityId, Guid imageId, NoteImageType noteImageType, CancellationToken cancellationToken);
}
