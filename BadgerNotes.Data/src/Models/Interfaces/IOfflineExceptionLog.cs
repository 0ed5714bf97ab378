using System;

namespace BadgerNotes.Data.Models.Interfaces;

/// <summary>
/// BadgerNotes interface method that contains IOfflineExceptionLog.
/// </summary>
public interface IOfflineExceptionLog
{
    /// <summary>
    /// Gets or sets the identifier.
    /// </summary>
    /// <value>The identifier.</value>
    int Id { get; set; }

    /// <summary>
    /// Gets or sets the exception log identifier.
    /// </summary>
    /// <value>The exception log identifier.</value>
    Guid ExceptionLogId { get; set; }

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
    /// Gets or sets the description.
    /// </summary>
    /// <value>The description.</value>
    string Description { get; set; }

    /// <summary>
    /// Gets or sets the exception message.
    /// </summary>
    /// <value>The exception message.</value>
    string ExceptionMessage { get; set; }

    /// <summary>
    /// Gets or sets the exception stack trace.
    /// </summary>
    /// <value>The exception stack trace.</value>
    string ExceptionStackTrace { get; set; }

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
