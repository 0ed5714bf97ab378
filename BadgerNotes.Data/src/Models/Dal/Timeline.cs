using System;
using BadgerNotes.Data.Models.Interfaces;
using SQLite;

namespace BadgerNotes.Data.Models.Dal;

/// <summary>
/// BadgerNotes class that contains Timeline.
/// </summary>
public class Timeline : ITimeline
{
    /// <summary>
    /// Gets or sets the timeline identifier.
    /// </summary>
    /// <value>The timeline identifier.</value>
    [PrimaryKey]
    public Guid TimelineId { get; set; }

    /// <summary>
    /// Gets or sets the timeline json.
    /// </summary>
    /// <value>The timeline json.</value>
    public string TimelineJson { get; set; }
}
