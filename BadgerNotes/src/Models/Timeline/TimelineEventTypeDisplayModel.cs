/*
 * Pairs an event type key with its timeline event type metadata.
 */
using Priderel.PatientPortal.ServiceModels.Timeline;

namespace BadgerNotes.Models.Timeline
{
    public class TimelineEventTypeDisplayModel
    {
        public string Key { get; set; }
        public TimelineEventTypeMetadata TimelineEventTypeMetadata { get; set; }
    }
}
