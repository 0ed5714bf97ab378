using System;

namespace BadgerNotes.Data.Models.Interfaces;

/// <summary>
/// BadgerNotes interface method that contains IOfflineLibrary.
/// </summary>
public interface IOfflineLibrary
{
    /// <summary>
    /// Gets or sets the unique identifier.
    /// </summary>
    /// <value>
    /// The unique identifier.
    /// </value>
    Guid Id { get; set; }

    /// <summary>
    /// Gets or sets the title.
    /// </summary>
    /// <value>
    /// The title.
    /// </value>
    string Title { get; set; }

    /// <summary>
    /// Gets or sets the last updated (UTC).
    /// </summary>
    /// <value>
    /// The last updated (UTC).
    /// </value>
    DateTime LastUpdatedUtc { get; set; }

    /// <summary>
    /// Gets or sets the tree root json.
    /// </summary>
    /// <value>
    /// The tree root json.
    /// </value>
    string TreeRootJson { get; set; }
}
