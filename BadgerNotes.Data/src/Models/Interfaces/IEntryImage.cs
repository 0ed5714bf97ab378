using System;
using Priderel.PatientPortal.ServiceModels.Timeline;

namespace BadgerNotes.Data.Models.Interfaces;

/// <summary>
/// BadgerNotes interface method that contains IEntryImage.
/// </summary>
public interface IEntryImage
{
    /// <summary>
    /// Gets or sets the pregnancy entity identifier.
    /// </summary>
    /// <value>The pregnancy entity identifier.</value>
    Guid PregnancyEntityId { get; set; }

    /// <summary>
    /// Gets or sets the linked entity identifier.
    /// </summary>
    /// <value>The linked entity identifier.</value>
    Guid LinkedEntityId { get; set; }

    /// <summary>
    /// Gets or sets the type of the timeline.
    /// </summary>
    /// <value>The type of the timeline.</value>
    TimelineType TimelineType { get; set; }

    /// <summary>
    /// Gets or sets the entry number key.
    /// </summary>
    /// <value>The entry number key.</value>
    int EntryNumberKey { get; set; }

    /// <summary>
    /// Gets or sets the format alias.
    /// </summary>
    /// <value>The format alias.</value>
    string FormatAlias { get; set; }

    /// <summary>
    /// Gets or sets the type of the MIME.
    /// </summary>
    /// <value>The type of the MIME.</value>
    string MimeType { get; set; }

    /// <summary>
    /// Gets or sets the image saved on (UTC).
    /// </summary>
    /// <value>The image saved on (UTC).</value>
    DateTime ImageSavedOnUtc { get; set; }

    /// <summary>
    /// Gets or sets the image data.
    /// </summary>
    /// <value>The image data.</value>
    byte[] ImageData { get; set; }
}
