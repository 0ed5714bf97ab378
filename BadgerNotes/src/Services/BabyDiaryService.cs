/*
 * Downloading and reading are separate calls: the download only fills the offline store, and the
 * day reads answer from that store alone. So a day shows what the last successful download stored.
 */
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using Microsoft.Maui.Networking;
using Priderel.PatientPortal.ServiceModels.Diary;

namespace BadgerNotes.Services;

/// <summary>
/// A baby's diary, kept offline after each download, and its pictures through the image cache.
/// Routes: api/BabyDiaryApi/GetDiary/{pregnancyEntityId}/{babyEntityId} and
/// api/BabyDiaryApi/GetImage/{babyDiaryEntityId}/{imageId}/{noteImageType}.
/// </summary>
public class BabyDiaryService(IHttpService httpService, IBabyDiaryRepository babyDiaryRepository, IImageService imageService, IConnectivity connectivity) : IBabyDiaryService
{
    /// <summary>
    /// Returns nothing; offline the call does nothing and the stored diary stays as it was.
    /// </summary>
    public async Task DownloadDiaryAsync(Guid pregnancyEntityId, Guid babyEntityId, CancellationToken cancellationToken)
    {
        if (connectivity.NetworkAccess != NetworkAccess.Internet)
            return;

        var response = await httpService.Post<DiaryResponseModel>($"api/BabyDiaryApi/GetDiary/{pregnancyEntityId}/{babyEntityId}", new Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);
        // A cancelled call, a failed post or a null diary leaves the stored copy untouched.
        if (response.Success && response.Value?.Diary != null && !cancellationToken.IsCancellationRequested)
            await babyDiaryRepository.UpsertOfflineDiaryAsync(babyEntityId, response.Value.Diary).ConfigureAwait(false);
    }

    /// <summary>
    /// Reads the offline store by baby and the UTC window only, with no network call.
    /// </summary>
    public async Task<DiaryDay?> GetOfflineDiaryForDayAsync(Guid pregnancyEntityId, Guid babyEntityId, DateTime entryStartTimeUtc, DateTime entryEndTimeUtc, CancellationToken cancellationToken)
        => await babyDiaryRepository.GetOfflineDiaryForDay(babyEntityId, entryStartTimeUtc, entryEndTimeUtc).ConfigureAwait(false);

    /// <summary>
    /// The online flag is taken at call time and passed with the route, the image type and a
    /// "BabyDiary" category to the image service, which gives back a path or null.
    /// </summary>
    public async Task<string?> GetBabyDiaryImage(Guid babyDiaryEntityId, Guid imageId, NoteImageType noteImageType, CancellationToken cancellationToken)
        => await imageService.GetImagePathAsync(imageId, noteImageType, "BabyDiary", $"api/BabyDiaryApi/GetImage/{babyDiaryEntityId}/{imageId}/{noteImageType}",
            cancellationToken, connectivity.NetworkAccess == NetworkAccess.Internet, babyDiaryEntityId).ConfigureAwait(false);
}
