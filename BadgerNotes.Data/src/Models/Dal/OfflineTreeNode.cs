using System;
using ReferenceLibraryXPlatform;
using SQLite;

namespace BadgerNotes.Data.Models.Dal;

/// <summary>
/// This is the stored form of one tree node. Its children stay nested in ChildrenJson and are not
/// stored as separate rows.
/// </summary>
public class OfflineTreeNode
{
    /// <summary>
    /// Gets or sets the unique identifier.
    /// </summary>
    /// <value>
    /// The unique identifier.
    /// </value>
    [PrimaryKey] public Guid Id { get; set; }

    /// <summary>
    /// Gets or sets the heading.
    /// </summary>
    /// <value>
    /// The heading.
    /// </value>
    public string Heading { get; set; }

    /// <summary>
    /// Gets or sets the type of the knibblet.
    /// </summary>
    /// <value>
    /// The type of the knibblet.
    /// </value>
    public KnibbletType KnibbletType { get; set; }

    /// <summary>
    /// Gets or sets the children json.
    /// </summary>
    /// <value>
    /// The children json.
    /// </value>
    public string ChildrenJson { get; set; }

    /// <summary>
    /// Gets or sets the type of the heading.
    /// </summary>
    /// <value>
    /// The type of the heading.
    /// </value>
    public HeadingType HeadingType { get; set; }

    /// <summary>
    /// Gets or sets the active note time.
    /// </summary>
    /// <value>
    /// The active note time.
    /// </value>
    public DateTime ActiveNoteTime { get; set; }

    /// <summary>
    /// Gets or sets the last updated (UTC).
    /// </summary>
    /// <value>
    /// The last updated (UTC).
    /// </value>
    public DateTime LastUpdatedUtc { get; set; }
}
