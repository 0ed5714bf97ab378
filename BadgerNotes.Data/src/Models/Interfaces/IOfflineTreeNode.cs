using System;
using ReferenceLibraryXPlatform;

namespace BadgerNotes.Data.Models.Interfaces;

/// <summary>
/// BadgerNotes interface method that contains IOfflineTreeNode.
/// </summary>
public interface IOfflineTreeNode
{
    /// <summary>
    /// Gets or sets the unique identifier.
    /// </summary>
    /// <value>The unique identifier.</value>
    Guid Id { get; set; }

    /// <summary>
    /// Gets or sets the heading.
    /// </summary>
    /// <value>The heading.</value>
    string Heading { get; set; }

    /// <summary>
    /// Gets or sets the type of the knibblet.
    /// </summary>
    /// <value>The type of the knibblet.</value>
    KnibbletType KnibbletType { get; set; }

    /// <summary>
    /// Gets or sets the children json.
    /// </summary>
    /// <value>The children json.</value>
    string ChildrenJson { get; set; }

    /// <summary>
    /// Gets or sets the type of the heading.
    /// </summary>
    /// <value>The type of the heading.</value>
    HeadingType HeadingType { get; set; }

    /// <summary>
    /// Gets or sets the active note time.
    /// </summary>
    /// <value>The active note time.</value>
    DateTime ActiveNoteTime { get; set; }

    /// <summary>
    /// Gets or sets the last updated (UTC).
    /// </summary>
    /// <value>The last updated (UTC).</value>
    DateTime LastUpdatedUtc { get; set; }
}
