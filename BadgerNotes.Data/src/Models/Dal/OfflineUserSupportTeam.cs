using System;
using BadgerNotes.Data.Models.Interfaces;
using Priderel.PatientPortal.ServiceModels.ClinicalUserInformation;
using Newtonsoft.Json;
using SQLite;

namespace BadgerNotes.Data.Models.Dal;

/// <summary>
/// BadgerNotes class that contains OfflineUserSupportTeam.
/// </summary>
public class OfflineUserSupportTeam : IOfflineUserSupportTeam
{
    /// <summary>
    /// Gets or sets the entity identifier.
    /// </summary>
    /// <value>The entity identifier.</value>
    [PrimaryKey]
    public Guid EntityId { get; set; }

    /// <summary>
    /// Gets or sets the user support team.
    /// </summary>
    /// <value>The user support team.</value>
    [Ignore]
    public UserSupportTeam UserSupportTeam { get; set; }

    /// <summary>
    /// Gets or sets the user support team json.
    /// </summary>
    /// <value>The user support team json.</value>
    public string UserSupportTeamJson
    {
        // UserSupportTeam is marked Ignore, so this JSON text is the column that actually persists
        // the team.
        get
        {
            // A null team is stored as a null column, not as the JSON text "null".
            return UserSupportTeam != null
                ? JsonConvert.SerializeObject(UserSupportTeam)
                : null;
        }
        set
        {
            // A null or empty column leaves UserSupportTeam as it was, which is null on a newly
            // loaded row.
            if (!string.IsNullOrEmpty(value))
            {
                UserSupportTeam = JsonConvert.DeserializeObject<UserSupportTeam>(value);
            }
        }
    }
}
