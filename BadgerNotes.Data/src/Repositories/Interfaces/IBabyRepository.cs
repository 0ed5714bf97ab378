using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Priderel.PatientPortal.ServiceModels.BabiesTimeline;

namespace BadgerNotes.Data.Repositories.Interfaces;

/// <summary>
/// IBabyRepository
/// </summary>
public interface IBabyRepository
{
    /// <summary>
    /// Upserts a list of BabyModel.
    /// </summary>
    /// <param name="pregnancyEntityId">The pregnancy entity identifier.</param>
    /// <param name="baby">The baby.</param>
    /// <returns>Task</returns>
    Task UpsertBabyAsync(Guid pregnancyEntityId, BabyModel baby);

    /// <summary>
    /// Gets the offline list of BabyModel.
    /// </summary>
    /// <param name="pregnancyEntityId">The pregnancy entity identifier.</param>
    /// <returns>List of BabyModel</returns>
    Task<List<BabyModel>> GetBabiesAsync(Guid pregnancyEntityId);

    /// <summary>
    /// Upserts the overview model asynchronous.
    /// </summary>
    /// <param name="pregnancyEntityId">The pregnancy entity identifier.</param>
    /// <param name="linkedEntityId">The linked entity identifier.</param>
    /// <param name="entryNumberKey">The entry number key.</param>
    /// <param name="babiesContentModel">The babies content model.</param>
    /// <returns>Task</returns>
    Task UpsertOverviewModelAsync(Guid pregnancyEntityId, Guid linkedEntityId, int entryNumberKey,
        BabiesContentModel babiesContentModel);

    /// <summary>
    /// Determines whether has baby asynchronous.
    /// </summary>
    /// <param name="pregnancyEntityId">The pregnancy entity identifier.</param>
    /// <param name="linkedEntityId">The linked entity identifier.</param>
    /// <returns>Task</returns>
    Task<bool> HasBabyAsync(Guid pregnancyEntityId, Guid linkedEntityId);

    /// <summary>
    /// Determines whether has overview model asynchronous.
    /// </summary>
    /// <param name="pregnancyEntityId">The pregnancy entity identifier.</param>
    /// <param name="linkedEntityId">The linked entity identifier.</param>
    /// <param name="entryNumberKey">The entry number key.</param>
    /// <returns>Task</returns>
    Task<bool> HasOverviewModelAsync(Guid pregnancyEntityId, Guid linkedEntityId, int entryNumberKey);

    /// <summary>
    /// Gets the overview model offline asynchronous.
    /// </summary>
    /// <param name="pregnancyEntityId">The pregnancy entity identifier.</param>
    /// <param name="linkedEntityId">The linked entity identifier.</param>
    /// <param name="entryNumberKey">The entry number key.</param>
    /// <returns>Task</returns>
    Task<BabiesContentModel> GetOverviewModelOfflineAsync(Guid pregnancyEntityId, Guid linkedEntityId, int entryNumberKey);
}
