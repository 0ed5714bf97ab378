using System;
using BadgerNotes.Data.Models.Interfaces;
using SQLite;

namespace BadgerNotes.Data.Models.Dal;

/// <summary>
/// This is the stored form of a reference library. The whole tree is kept as one JSON column
/// instead of as rows.
/// </summary>
public class OfflineLibrary : IOfflineLibrary
{
    /// <summary>
    /// Gets or sets the unique identifier.
    /// </summary>
    /// <value>
    /// The unique identifier.
    /// </value>
    [PrimaryKey] public Guid Id { get; set; }

    /// <summary>
    /// Gets or sets the title.
    /// </summary>
    /// <value>
    /// The title.
    /// </value>
    public string Title { get; set; }

    /// <summary>
    /// Gets or sets the last updated (UTC).
    /// </summary>
    /// <value>
    /// The last updated (UTC).
    /// </value>
    public DateTime LastUpdatedUtc { get; set; }

    /// <summary>
    /// Gets or sets the tree root json.
    /// </summary>
    /// <value>
    /// The tree root json.
    /// </value>
    public string TreeRootJson { get; set; }
}
