using System;
using Priderel.PatientPortal.ServiceModels.HospitalContacts;

namespace BadgerNotes.Data.Models.Interfaces;

/// <summary>
/// BadgerNotes interface method that contains IOfflineHospitalContacts.
/// </summary>
public interface IOfflineHospitalContacts
{
    /// <summary>
    /// Gets or sets the entity identifier.
    /// </summary>
    /// <value>The entity identifier.</value>
    Guid EntityId { get; set; }

    /// <summary>
    /// Gets or sets the hospital contacts.
    /// </summary>
    /// <value>The hospital contacts.</value>
    HospitalContacts HospitalContacts { get; set; }

    /// <summary>
    /// Gets or sets the hospital contacts json.
    /// </summary>
    /// <value>The hospital contacts json.</value>
    string HospitalContactsJson { get; set; }
}
