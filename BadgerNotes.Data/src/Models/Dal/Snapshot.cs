using System;
using BadgerNotes.Data.Models.Interfaces;
using SQLite;

namespace BadgerNotes.Data.Models.Dal;

/// <summary>
/// BadgerNotes class that contains Snapshot.
/// </summary>
public class Snapshot : ISnapshot
{
    /// <summary>
    /// Gets or sets the snapshot identifier.
    /// </summary>
    /// <value>The snapshot identifier.</value>
    [PrimaryKey]
    public Guid SnapshotId { get; set; }

    /// <summary>
    /// Gets or sets the identifier.
    /// </summary>
    /// <value>The identifier.</value>
    public string Id { get; set; }

    /// <summary>
    /// Gets or sets the name of the class.
    /// </summary>
    /// <value>The name of the class.</value>
    public string ClassName { get; set; }

    /// <summary>
    /// Gets or sets the UTC timestamp.
    /// </summary>
    /// <value>The UTC timestamp.</value>
    public DateTime UtcTimestamp { get; set; }
}
