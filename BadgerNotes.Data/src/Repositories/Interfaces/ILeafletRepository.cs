using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BadgerNotes.Data.Models.Dal;
using Priderel.PatientPortal.ServiceModels.Leaflets;

namespace BadgerNotes.Data.Repositories.Interfaces;

/// <summary>
/// ILeafletRepository
/// </summary>
public interface ILeafletRepository
{
    /// <summary>
    /// Upserts the knibblet groups asynchronous.
    /// </summary>
    /// <param name="entityId">The entity identifier.</param>
    /// <param name="knibbletGroups">The knibblet groups.</param>
    /// <returns>Task</returns>
    Task UpsertOfflineKnibbletGroupsAsync(Guid entityId, List<KnibbletGroupModel> knibbletGroups);

    /// <summary>
    /// Deletes the offline knibblet group with the given entity identifier.
    /// </summary>
    /// <param name="entityId">The entity identifier.</param>
    /// <returns>Task</returns>
    Task DeleteAsync(Guid entityId);

    /// <summary>
    /// Retrieves the offline knibblet group with the given entity identifier.
    /// </summary>
    /// <param name="entityId">The entity identifier.</param>
    /// <returns>Task</returns>
    Task<List<OfflineKnibbletGroup>> GetOfflineKnibbletGroupAsync(Guid entityId);
}
