using System;
using Priderel.PatientPortal.ServiceModels.ClinicalUserInformation;

namespace BadgerNotes.Data.Models.Interfaces;

/// <summary>
/// BadgerNotes interface method that contains IOfflineUserSupportTeam.
/// </summary>
public interface IOfflineUserSupportTeam
{
    /// <summary>
    /// Gets or sets the entity identifier.
    /// </summary>
    /// <value>The entity identifier.</value>
    Guid EntityId { get; set; }

    /// <summary>
    /// Gets or sets the user support team.
    /// </summary>
    /// <value>The user support team.</value>
    UserSupportTeam UserSupportTeam { get; set; }

    /// <summary>
    /// Gets or sets the user support team json.
    /// </summary>
    /// <value>The user support team json.</value>
    string UserSupportTeamJson { get; set; }
}
