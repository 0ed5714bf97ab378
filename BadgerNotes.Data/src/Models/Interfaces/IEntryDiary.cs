using System;

namespace BadgerNotes.Data.Models.Interfaces;

/// <summary>
/// BadgerNotes interface method that contains IEntryDiary.
/// </summary>
public interface IEntryDiary
{
    /// <summary>
    /// Gets or sets the identifier.
    /// </summary>
    /// <value>The identifier.</value>
    int Id { get; set; }

    /// <summary>
    /// Gets or sets the pregnancy entity identifier.
    /// </summary>
    /// <value>The pregnancy entity identifier.</value>
    Guid PregnancyEntityId { get; set; }

    /// <summary>
    /// Gets or sets the entry number key.
    /// </summary>
    /// <value>The entry number key.</value>
    int EntryNumberKey { get; set; }

    /// <summary>
    /// Gets or sets the entry diary content.
    /// </summary>
    /// <value>The entry diary content.</value>
    string EntryDiaryContent { get; set; }
}
