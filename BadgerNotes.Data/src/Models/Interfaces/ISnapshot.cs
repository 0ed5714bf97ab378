using System;

namespace BadgerNotes.Data.Models.Interfaces;

/// <summary>
/// BadgerNotes interface method that contains ISnapshot.
/// </summary>
public interface ISnapshot
{
    /// <summary>
    /// Gets or sets the snapshot identifier.
    /// </summary>
    /// <value>
    /// The snapshot identifier.
    /// </value>
    Guid SnapshotId { get; set; }

    /// <summary>
    /// Gets or sets the identifier.
    /// </summary>
    /// <value>The identifier.</value>
    string Id { get; set; }

    /// <summary>
    /// Gets or sets the name of the class.
    /// </summary>
    /// <value>The name of the class.</value>
    string ClassName { get; set; }

    /// <summary>
    /// Gets or sets the UTC timestamp.
    /// </summary>
    /// <value>
    /// The UTC timestamp.
    /// </value>
    DateTime UtcTimestamp { get; set; }
}
