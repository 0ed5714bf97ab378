/*
 * Builds a timeline from period entries plus event type metadata, reference library ids and
 * leaflet ids. Entries are found either by a UTC date inside their inclusive range or by
 * EntryNumberKey. The Set methods use these lookups to copy appointment, image and diary data onto
 * matching entries, and they skip items that match no entry.
 */
using Priderel.PatientPortal.ServiceModels.Appointments;
using Priderel.PatientPortal.ServiceModels.Image;
using Priderel.PatientPortal.ServiceModels.PregnancyPlanner;
using Priderel.PatientPortal.ServiceModels.ReferenceLibraries;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Priderel.PatientPortal.ServiceModels.Timeline
{
    public class TimelineModel
    {
        public List<TimelineEntryModel> TimelineEntries { get; set; }
        public Dictionary<TimelineEventType, TimelineEventTypeMetadata> TimelineEventTypeDescriptor { get; set; }
        public Dictionary<String, TimelineEventTypeMetadata> TimelineEventTypes { get; set; }
        public Dictionary<ReferenceLibrary, Guid> AssociatedReferenceLibraryIds { get; set; }
        public List<Guid> RecommendedLeaflets { get; set; }

        public TimelineModel()
        {
            this.TimelineEntries = new List<TimelineEntryModel>();
            this.TimelineEventTypeDescriptor = new Dictionary<TimelineEventType, TimelineEventTypeMetadata>();
            this.TimelineEventTypes = new Dictionary<string, TimelineEventTypeMetadata>();
            this.AssociatedReferenceLibraryIds = new Dictionary<ReferenceLibrary, Guid>();
            this.RecommendedLeaflets = new List<Guid>();
        }

        /// <summary>
        /// Null optional arguments become empty collections, but timelineEntries is stored as
        /// given; if it is null, every GetEntry call returns null and the Set methods change
        /// nothing.
        /// </summary>
        public TimelineModel(List<TimelineEntryModel> timelineEntries, Dictionary<TimelineEventType, TimelineEventTypeMetadata> timelineEventTypeDescriptor = null, Dictionary<String, TimelineEventTypeMetadata> timelineEventTypes = null, List<Guid> recommendedLeaflets = null)
        {
            this.TimelineEntries = timelineEntries;
            this.TimelineEventTypeDescriptor = timelineEventTypeDescriptor ?? new Dictionary<TimelineEventType, TimelineEventTypeMetadata>();
            this.TimelineEventTypes = timelineEventTypes ?? new Dictionary<string, TimelineEventTypeMetadata>();
            this.AssociatedReferenceLibraryIds = new Dictionary<ReferenceLibrary, Guid>();
            this.RecommendedLeaflets = recommendedLeaflets ?? new List<Guid>();
        }

        public void PopulateMissingTimelineEventTypes()
        {
            if (this.TimelineEventTypes == null)
            {
                this.TimelineEventTypes = new Dictionary<string, TimelineEventTypeMetadata>();
            }

            // Copies each enum-keyed descriptor under its enum name and skips names already
            // present, so an existing string entry keeps its metadata. A second call with
            // unchanged maps adds nothing.
            foreach (var keyValue in this.TimelineEventTypeDescriptor.Where(x => !this.TimelineEventTypes.ContainsKey(x.Key.ToString())))
            {
                this.TimelineEventTypes.Add(keyValue.Key.ToString(), keyValue.Value);
            }
        }

        public TimelineEntryModel GetEntry(DateTime dateUtc)
        {
            // Both bounds are inclusive and the first match in list order wins. A date equal to
            // one entry's EndDateUtc and to the next entry's StartDateUtc returns whichever of the
            // two comes first in the list.
            return TimelineEntries?
                .Where(x => ((x.StartDateUtc <= dateUtc) && (dateUtc <= x.EndDateUtc)))
                .FirstOrDefault();
        }

        public TimelineEntryModel GetEntry(int entryNumberKey)
        {
            // When keys are duplicated, the first entry in the list hides the later ones; the
            // result is null if there is no match or no list.
            return TimelineEntries?
                .Where(x => x.EntryNumberKey == entryNumberKey)
                .FirstOrDefault();
        }

        public bool EntryHasPredictedEventKey(DateTime dateUtc, string eventKey)
        {
            var entry = this.GetEntry(dateUtc);
            // False when no entry covers the date; the key must match exactly, including case.
            return ((entry != null) && entry.PredictedEventKeys.Contains(eventKey));
        }

        public void SetAppointments(AppointmentContainer container)
        {
            // Each call appends, so calling twice duplicates the summaries; appointments outside
            // every entry's range are dropped.
            foreach (var appointment in container.Appointments)
            {
                var entry = this.GetEntry(appointment.DatetimeUtc);
                if (entry != null)
                {
                    entry.AppointmentSummaries.Add(
                        new AppointmentBaseModel(
                            appointment.NoteSessionID,
                            appointment.DatetimeUtc,
                            appointment.DatetimeISO,
                            appointment.Status,
                            appointment.BloodPressureAndUrinalysisRecordingPromptEnabled,
                            appointment.TimeUnknown
                        )
                    );
                }
            }
        }

        public void SetImageInsertedOnDates(List<TimelineImageMetadata> images)
        {
            foreach (var image in images)
            {
                var entry = this.GetEntry(image.EntryNumberKey);
                if (entry != null)
                {
                    // Matched by key, not by date; when several images share a key, the last one
                    // in the list sets the value.
                    entry.ImageSavedOnUTC = image.InsertedOn;
                }
            }
        }

        public void SetDiaryLastUpdatedOnDates(List<DiaryEntryModelMetadata> diaryEntries)
        {
            foreach (var entry in diaryEntries)
            {
                var timelineEntry = this.GetEntry(entry.EntryNumberKey);
                if (timelineEntry != null)
                {
                    // The same last-wins rule applies per key as for images, and diary entries
                    // with no matching key are ignored.
                    timelineEntry.DiaryEntryLastUpdatedOnUTC = entry.LastUpdatedOnUTC;
                }
            }
        }
    }
}
