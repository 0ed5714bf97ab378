using System;

namespace BadgerNotes.Data.Models.Interfaces;

/// <summary>
/// BadgerNotes interface method that contains ITimeline.
/// </summary>
public interface ITimeline
{
    /// <summary>
    /// Gets or sets the timeline identifier.
    /// </summary>
    /// <value>The timeline identifier.</value>
    Guid TimelineId { get; set; }

    /// <summary>
    /// Gets or sets the timeline json.
    /// </summary>
    /// <value>The timeline json.</value>
    string TimelineJson { get; set; }
}
