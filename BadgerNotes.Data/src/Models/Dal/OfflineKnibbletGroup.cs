using System;
using System.Collections.Generic;
using BadgerNotes.Data.Models.Interfaces;
using Newtonsoft.Json;
using SQLite;

namespace BadgerNotes.Data.Models.Dal;

/// <summary>
/// BadgerNotes class that contains OfflineKnibbletGroup.
/// </summary>
public class OfflineKnibbletGroup : IOfflineKnibbletGroup
{
    /// <summary>
    /// Gets or sets the offline diary identifier.
    /// </summary>
    /// <value>
    /// The offline diary identifier.
    /// </value>
    [PrimaryKey] [AutoIncrement] public int OfflineDiaryId { get; set; }

    /// <summary>
    /// Gets or sets the linked entity identifier.
    /// </summary>
    /// <value>The linked entity identifier.</value>
    public Guid EntityId { get; set; }

    /// <summary>
    /// Gets or sets the primary library identifier.
    /// </summary>
    /// <value>
    /// The primary library identifier.
    /// </value>
    public Guid PrimaryLibraryId { get; set; }

    /// <summary>
    /// Gets or sets the title.
    /// </summary>
    /// <value>
    /// The title.
    /// </value>
    public string Title { get; set; }

    /// <summary>
    /// Gets or sets the library ids.
    /// </summary>
    /// <value>The library ids.</value>
    [Ignore] public List<Guid> LibraryIds { get; set; }

    /// <summary>
    /// Gets or sets the library ids json.
    /// </summary>
    /// <value>The library ids json.</value>
    public string LibraryIdsJson
    {
        // A null list is stored as a null column rather than the text "null", so a row saved
        // without ids reads back with an empty column.
        get
        {
            // Example: a list holding two Guids is stored as a JSON array of two quoted GUID
            // strings.
            return LibraryIds != null
                ? JsonConvert.SerializeObject(LibraryIds)
                : null;
        }
        // SQLite-net sets this column property when it loads a row. LibraryIds itself is marked
        // Ignore, so this JSON text is the only stored copy of the list.
        set
        {
            // A null or empty column leaves LibraryIds unchanged, so a loaded row with no ids has
            // LibraryIds null rather than an empty list.
            if (!string.IsNullOrEmpty(value))
            {
                LibraryIds = JsonConvert.DeserializeObject<List<Guid>>(value);
            }
        }
    }

    /// <summary>
    /// Gets or sets the knibblet ids.
    /// </summary>
    /// <value>The knibblet ids.</value>
    [Ignore] public List<Guid> KnibbletIds { get; set; }

    /// <summary>
    /// Gets or sets the knibblet ids json.
    /// </summary>
    /// <value>The knibblet ids json.</value>
    public string KnibbletIdsJson
    {
        // This mirrors LibraryIdsJson: null KnibbletIds are stored as a null column.
        get
        {
            return KnibbletIds != null
                ? JsonConvert.SerializeObject(KnibbletIds)
                : null;
        }
        // Like LibraryIdsJson, this is filled by SQLite-net on read, and null or empty text leaves
        // KnibbletIds untouched.
        set
        {
            if (!string.IsNullOrEmpty(value))
            {
                KnibbletIds = JsonConvert.DeserializeObject<List<Guid>>(value);
            }
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OfflineKnibbletGroup" /> class.
    /// </summary>
    public OfflineKnibbletGroup() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="OfflineKnibbletGroup" /> class.
    /// </summary>
    /// <param name="entityId">The entity identifier.</param>
    /// <param name="primaryLibraryId">The primary library identifier.</param>
    /// <param name="title">The title.</param>
    /// <param name="libraryIds">The library ids.</param>
    /// <param name="knibbletIds">The knibblet ids.</param>
    public OfflineKnibbletGroup(
        Guid entityId,
        Guid primaryLibraryId,
        string title,
        List<Guid> libraryIds,
        List<Guid> knibbletIds)
    {
        EntityId = entityId;
        PrimaryLibraryId = primaryLibraryId;
        Title = title;
        // The lists are kept by reference. Later changes to the caller's lists show up in the JSON
        // written on the next save.
        LibraryIds = libraryIds;
        KnibbletIds = knibbletIds;
    }
}
