/*
 * One row per pregnancy, since PregnancyEntityId is the primary key. It holds five boolean
 * switches, a CareLocationCountry, and four nullable id strings.
 */
using Priderel.PatientPortal.ServiceModels.CareLocationLocalPreferences;
using SQLite;

namespace BadgerNotes.Data.Models.Dal
{
    public class CareLocationPreferences
    {
        [PrimaryKey]
        public Guid PregnancyEntityId { get; set; }

        public bool MatNotesSmsRemindersEnabled { get; set; }

        public bool MatNotesEmailRemindersEnabled { get; set; }

        public bool MatNotesFeedbackEnabled { get; set; }

        public bool MatNotesPrebookingEnabled { get; set; }

        public bool MatNotesPushNotificationsEnabled { get; set; }
        public CareLocationCountry CareLocationCountry { get; set; }

        /// <summary>
        /// The id fields are kept as plain strings that may be null, and nothing here parses them.
        /// </summary>
        public string? CarelocationLibraryIds { get; set; }

        public string? StudyLeafletIds { get; set; }

        public string? AdditionalLeafletIds { get; set; }

        public string? GlossaryLibraryIds { get; set; }
    }
}
