using System;
using System.Threading.Tasks;
using BadgerNotes.Data.Models.Interfaces;
using Priderel.PatientPortal.ServiceModels.HospitalContacts;

namespace BadgerNotes.Data.Repositories.Interfaces;

/// <summary>
/// IHospitalContactsRepository
/// </summary>
public interface IHospitalContactsRepository
{
    /// <summary>
    /// Upserts the hospital contacts asynchronous.
    /// </summary>
    /// <param name="entityId">The entity identifier.</param>
    /// <param name="hospitalContacts">The hospital contacts.</param>
    /// <returns>Task</returns>
    Task UpsertHospitalContactsAsync(Guid entityId, HospitalContacts hospitalContacts);
    
    /// <summary>
    /// Gets the hospital contacts asynchronous.
    /// </summary>
    /// <param name="entityId">The entity identifier.</param>
    /// <returns>HospitalContacts</returns>
    Task<HospitalContacts> GetHospitalContactsAsync(Guid entityId);
}
