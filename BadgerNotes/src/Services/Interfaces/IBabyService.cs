/*
 * Reads a pregnancy's babies and per-baby overviews. GetSingleOverviewAsync and
 * GetOverviewModelOfflineAsync take the same keys, but only the first accepts a cancellation
 * token. Both results are nullable.
 */
using Priderel.PatientPortal.ServiceModels.BabiesTimeline;

namespace BadgerNotes.Services.Interfaces;

public interface IBabyService
{
    Task<BabiesEnabledForTimelineResponseModel?> GetPregnancyBabiesAsync(Guid pregnancyEntityId, CancellationToken cancellationToken);

    Task<BabiesContentModel?> GetSingleOverviewAsync(Guid pregnancyEntityId, Guid linkedEntityId, int entryNumberKey, CancellationToken cancellationToken);

    Task<BabiesContentModel?> GetOverviewModelOfflineAsync(Guid pregnancyEntityId, Guid linkedEntityId, int entryNumberKey);
}
