using BadgerNotes.Models.Timeline;
using Priderel.PatientPortal.ServiceModels.Timeline;
using System;

namespace BadgerNotes.CustomControls;

/// <summary>
/// A view that shows a single timeline entry.
/// </summary>
public interface ITimelineEntryView
{
    /// <summary>
    /// The pregnancy and baby ids are both settable on one view, so a view reused for another entry
    /// must have each id set again or it keeps the old one.
    /// </summary>
    Guid PregnancyEntityId { get; set; }

    Guid BabyEntityId { get; set; }

    /// <summary>
    /// Set together with EntryModel so the view reads the entry against the matching timeline.
    /// </summary>
    TimelineType TimelineType { get; set; }

    TimelineEntryDisplayModel EntryModel { get; set; }
}
