/*
 * Each read first refreshes the store when online, then answers from the store, so online and
 * offline callers get the same shape of data.
 */
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using Microsoft.Maui.Networking;
using Priderel.PatientPortal.ServiceModels.BabiesTimeline;

namespace BadgerNotes.Services;

/// <summary>
/// The babies of a pregnancy and their timeline overviews. Online answers are stored, and reads
/// come back through the store, so the last copy serves offline, as in PregnancyPlannerService.
/// Routes: api/BabyApi/GetPregnancyBabies/{pregnancyEntityId} and
/// api/BabyApi/GetOverview/{pregnancyEntityId}/{linkedEntityId}/{entryNumberKey}.
/// </summary>
public class BabyService(IHttpService httpService, IBabyRepository babyRepository, IConnectivity connectivity) : IBabyService
{
    public async Task<BabiesEnabledForTimelineResponseModel?> GetPregnancyBabiesAsync(Guid pregnancyEntityId, CancellationToken cancellationToken)
    {
        // Only with full internet access; otherwise the stored babies are returned directly.
        if (connectivity.NetworkAccess == NetworkAccess.Internet)
        {
            var response = await httpService.Post<BabiesEnabledForTimelineResponseModel>($"api/BabyApi/GetPregnancyBabies/{pregnancyEntityId}", new Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);
            // On a failed post or a cancellation nothing is stored, and the older stored list is
            // returned.
            if (response.Success && !cancellationToken.IsCancellationRequested)
            {
                // Each baby is upserted one at a time under the pregnancy; response.Value itself
                // is never returned.
                foreach (var baby in response.Value.Babies)
                    await babyRepository.UpsertBabyAsync(pregnancyEntityId, baby).ConfigureAwait(false);
            }
        }

        // Never null: a new model wraps whatever the store holds, even offline.
        return new BabiesEnabledForTimelineResponseModel { Babies = await babyRepository.GetBabiesAsync(pregnancyEntityId).ConfigureAwait(false) };
    }

    public async Task<BabiesContentModel?> GetSingleOverviewAsync(Guid pregnancyEntityId, Guid linkedEntityId, int entryNumberKey, CancellationToken cancellationToken)
    {
        if (connectivity.NetworkAccess == NetworkAccess.Internet)
        {
            var response = await httpService.Post<BabiesContentModel>($"api/BabyApi/GetOverview/{pregnancyEntityId}/{linkedEntityId}/{entryNumberKey}", new Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);
            // The overview is stored under the pregnancy, the linked entity and the entry number
            // together, the same key the offline read uses.
            if (response.Success && !cancellationToken.IsCancellationRequested)
                await babyRepository.UpsertOverviewModelAsync(pregnancyEntityId, linkedEntityId, entryNumberKey, response.Value).ConfigureAwait(false);
        }

        // Even online the answer is read back from the store, so a failed refresh still returns
        // the last stored overview.
        return await GetOverviewModelOfflineAsync(pregnancyEntityId, linkedEntityId, entryNumberKey).ConfigureAwait(false);
    }

    /// <summary>
    /// A store read only; no network call, and null is possible when nothing was ever stored for
    /// this key.
    /// </summary>
    public async Task<BabiesContentModel?> GetOverviewModelOfflineAsync(Guid pregnancyEntityId, Guid linkedEntityId, int entryNumberKey)
        => await babyRepository.GetOverviewModelOfflineAsync(pregnancyEntityId, linkedEntityId, entryNumberKey).ConfigureAwait(false);
}
