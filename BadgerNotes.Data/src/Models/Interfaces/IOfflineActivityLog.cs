using System;
using Priderel.PatientPortal.ServiceModels.Log;

namespace BadgerNotes.Data.Models.Interfaces;

/// <summary>
/// BadgerNotes interface method that contains IOfflineActivityLog.
/// </summary>
public interface IOfflineActivityLog
{
    /// <summary>
    /// Gets or sets the identifier.
    /// </summary>
    /// <value>The identifier.</value>
    int Id { get; set; }

    /// <summary>
    /// Gets or sets the activity log identifier.
    /// </summary>
    /// <value>The activity log identifier.</value>
    Guid ActivityLogId { get; set; }

    /// <summary>
    /// Gets or sets the user identifier.
    /// </summary>
    /// <value>The user identifier.</value>
    Guid UserId { get; set; }

    /// <summary>
    /// Gets or sets the entity identifier.
    /// </summary>
    /// <value>The entity identifier.</value>
    Guid EntityId { get; set; }

    /// <summary>
    /// Gets or sets the type of the activity.
    /// </summary>
    /// <value>The type of the activity.</value>
    ActivityType ActivityType { get; set; }

    /// <summary>
    /// Gets or sets the metadata.
    /// </summary>
    /// <value>The metadata.</value>
    string Metadata { get; set; }

    /// <summary>
    /// Gets or sets the application information json.
    /// </summary>
    /// <value>The application information json.</value>
    string AppInfoJson { get; set; }

    /// <summary>
    /// Gets or sets the device information json.
    /// </summary>
    /// <value>The device information json.</value>
    string DeviceInfoJson { get; set; }

    /// <summary>
    /// Gets or sets the network information json.
    /// </summary>
    /// <value>The network information json.</value>
    string NetworkInfoJson { get; set; }

    /// <summary>
    /// Gets or sets the battery information json.
    /// </summary>
    /// <value>The battery information json.</value>
    string BatteryInfoJson { get; set; }

    /// <summary>
    /// Gets or sets the saved on.
    /// </summary>
    /// <value>The saved on.</value>
    DateTime SavedOn { get; set; }
}
