using System;
using System.Collections.Generic;

namespace BadgerNotes.Data.Models.Interfaces;

/// <summary>
/// BadgerNotes interface method that contains IOfflineKnibbletGroup.
/// </summary>
public interface IOfflineKnibbletGroup
{
    /// <summary>
    /// Gets or sets the primary library identifier.
    /// </summary>
    /// <value>The primary library identifier.</value>
    Guid PrimaryLibraryId { get; set; }

    /// <summary>
    /// Gets or sets the title.
    /// </summary>
    /// <value>
    /// The title.
    /// </value>
    string Title { get; set; }

    /// <summary>
    /// Gets or sets the library ids.
    /// </summary>
    /// <value>The library ids.</value>
    List<Guid> LibraryIds { get; set; }

    /// <summary>
    /// Gets or sets the library ids json.
    /// </summary>
    /// <value>The library ids json.</value>
    string LibraryIdsJson { get; set; }

    /// <summary>
    /// Gets or sets the knibblet ids.
    /// </summary>
    /// <value>The knibblet ids.</value>
    List<Guid> KnibbletIds { get; set; }

    /// <summary>
    /// Gets or sets the knibblet ids json.
    /// </summary>
    /// <value>The knibblet ids json.</value>
    string KnibbletIdsJson { get; set; }
}
