using System;
using ReferenceLibraryXPlatform;

namespace BadgerNotes.Data.Models.Interfaces;

/// <summary>
/// BadgerNotes interface method that contains IOfflineKnibblet.
/// </summary>
public interface IOfflineKnibblet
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
    /// Gets or sets the active note time.
    /// </summary>
    /// <value>The active note time.</value>
    DateTime ActiveNoteTime { get; set; }

    /// <summary>
    /// Gets or sets the content of the markdown.
    /// </summary>
    /// <value>
    /// The content of the markdown.
    /// </value>
    string MarkdownContent { get; set; }

    /// <summary>
    /// Gets or sets the content of the HTML.
    /// </summary>
    /// <value>
    /// The content of the HTML.
    /// </value>
    string HTMLContent { get; set; }

    /// <summary>
    /// Gets or sets the content of the base64.
    /// </summary>
    /// <value>
    /// The content of the base64.
    /// </value>
    string Base64Content { get; set; }

    /// <summary>
    /// Gets or sets the type of the knibblet.
    /// </summary>
    /// <value>
    /// The type of the knibblet.
    /// </value>
    KnibbletType KnibbletType { get; set; }

    /// <summary>
    /// Gets or sets the term.
    /// </summary>
    /// <value>
    /// The term.
    /// </value>
    string Term { get; set; }

    /// <summary>
    /// Gets or sets the topic identifier.
    /// </summary>
    /// <value>
    /// The topic identifier.
    /// </value>
    string TopicId { get; set; }

    /// <summary>
    /// Gets or sets the name of the file.
    /// </summary>
    /// <value>
    /// The name of the file.
    /// </value>
    string FileName { get; set; }

    /// <summary>
    /// Gets or sets the base64 thumbnail.
    /// </summary>
    /// <value>The base64 thumbnail.</value>
    string Base64Thumbnail { get; set; }

    /// <summary>
    /// Gets or sets the thumbnail identifier.
    /// </summary>
    /// <value>
    /// The thumbnail identifier.
    /// </value>
    Guid ThumbnailId { get; set; }

    /// <summary>
    /// Gets or sets the URL.
    /// </summary>
    /// <value>
    /// The URL.
    /// </value>
    string Url { get; set; }

    /// <summary>
    /// Gets or sets the description.
    /// </summary>
    /// <value>
    /// The description.
    /// </value>
    string Description { get; set; }

    /// <summary>
    /// Gets or sets the language code.
    /// </summary>
    /// <value>
    /// The language code.
    /// </value>
    string LanguageCode { get; set; }

    /// <summary>
    /// Gets or sets the localization key.
    /// </summary>
    /// <value>
    /// The localization key.
    /// </value>
    string LocalizationKey { get; set; }

    /// <summary>
    /// Gets or sets the related library ids json.
    /// </summary>
    /// <value>The related library ids json.</value>
    string RelatedLibraryIdsJson { get; set; }
}
