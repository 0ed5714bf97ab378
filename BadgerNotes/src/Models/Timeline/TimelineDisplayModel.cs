using Priderel.PatientPortal.ServiceModels.Timeline;

namespace BadgerNotes.Models.Timeline;

/// <summary>
/// A whole timeline as shown: its entries, and the event type metadata they refer to by key.
/// </summary>
public class TimelineDisplayModel
{
    public List<TimelineEntryDisplayModel> Entries { get; } = new();

    public Dictionary<string, TimelineEventTypeMetadata> TimelineEventTypes { get; set; }
}
