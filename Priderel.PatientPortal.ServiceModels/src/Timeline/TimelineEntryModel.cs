/*
 * Describes one timeline period between two UTC dates, with display strings, predicted and actual
 * events, appointment summaries and diary entries. TimelineModel finds these entries by date range
 * or by EntryNumberKey. It then fills in AppointmentSummaries, ImageSavedOnUTC and
 * DiaryEntryLastUpdatedOnUTC.
 */
using Priderel.PatientPortal.ServiceModels.Appointments;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.Timeline
{
    public class TimelineEntryModel
    {
        public int EntryNumberKey { get; set; }

        public DateTime StartDateUtc { get; set; }
        public DateTime EndDateUtc { get; set; }

        public string EntryNumberDisplay { get; set; }
        public string EntryStatus { get; set; }
        public string EntryDescriptor { get; set; }

        public DateTime? ImageSavedOnUTC { get; set; }
        public DateTime? DiaryEntryLastUpdatedOnUTC { get; set; }
        
        /// <summary>
        /// Makes Json.NET write each event as its enum name rather than its number, and read names
        /// back the same way.
        /// </summary>
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public List<TimelineEventType> PredictedEvents { get; set; }
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public List<TimelineEventType> ActualEvents { get; set; }

        public List<string> PredictedEventKeys { get; set; }
        public List<string> ActualEventKeys { get; set; }

        public List<AppointmentBaseModel> AppointmentSummaries { get; set; }
        
        public List<BabyDiaryEntry> BabyDiaryEntries { get; set; }
        
        /// <summary>
        /// Leaves every list null, so adding appointments or searching PredictedEventKeys fails on
        /// entries built this way unless the lists are assigned later.
        /// </summary>
        public TimelineEntryModel() { }

        public TimelineEntryModel(int entryNumberKey, DateTime startDateUtc, DateTime endDateUtc, 
            string entryNumberDisplay, string entryStatus, string entryDescriptor)
        {
            this.EntryNumberKey = entryNumberKey;

            this.StartDateUtc = startDateUtc;
            this.EndDateUtc = endDateUtc;

            this.EntryNumberDisplay = entryNumberDisplay;
            this.EntryStatus = entryStatus;
            this.EntryDescriptor = entryDescriptor;

            // The event and appointment lists start empty, but BabyDiaryEntries is never set here
            // and stays null.
            this.PredictedEvents = new List<TimelineEventType>();
            this.ActualEvents = new List<TimelineEventType>();

            this.PredictedEventKeys = new List<string>();
            this.ActualEventKeys = new List<string>();

            this.AppointmentSummaries = new List<AppointmentBaseModel>();
        }
    }
}
