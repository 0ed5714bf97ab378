using System;
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.CareLocationLocalPreferences
{
    /// <summary>
    /// Per care location settings that switch reminder channels and features and pick which
    /// reference libraries a unit shows.
    /// </summary>
    public class CareLocationLocalPreferencesModel
    {
        public string CareLocationName { get; set; }
        public Guid CareLocationEntityID { get; set; }
        public string CareLocationTelephoneNumber { get; set; }

        public bool MatNotesSmsRemindersEnabled { get; set; }
        public bool MatNotesEmailRemindersEnabled { get; set; }
        public bool MatNotesPrebookingEnabled { get; set; }
        public bool MatNotesFeedbackEnabled { get; set; }
        public bool MatNotesPushNotificationsEnabled { get; set; }

        public CareLocationCountry CareLocationCountry { get; set; }

        // returns all training materials available for patients/users with a preferred language (this protects them from seeing documents that are added on top of the maternity notes default language, e.g. English)
        public List<Guid> LeafletReferenceLibraryIds { get; set; }

        // this is used to drive what reports show up on the patients timeline
        public List<Guid> StudyLeafletIds { get; set; } // list of reference library IDs containing training materials (studyleaflet) that this unit has enabled to be seen  

        public List<Guid> GlossaryLibraryIds { get; set; } // list of reference library IDs that drive what pregnancy & neonatal glossary reference libraries show up for a unit

        [Obsolete("Unused. All usage is covered by StudyLeafletIds.")]
        public List<Guid> AdditionalLeafletIds { get; set; } // list of reference library IDs containing additional training materials (only viewable by users/midwives, not mothers or their patients) that this unit has enabled to be seen

        public CareLocationLocalPreferencesModel() { }
        /// <summary>
        /// GlossaryLibraryIds is never set here and stays null; the optional leaflet lists also
        /// default to null rather than empty lists.
        /// </summary>
        public CareLocationLocalPreferencesModel(string careLocationName, Guid careLocationEntityID, string careLocationTelephoneNumber, bool matNotesSmsRemindersEnabled, bool matNotesEmailRemindersEnabled, bool matNotesPrebookingEnabled, bool matNotesFeedbackEnabled, bool matNotesPushNotificationsEnabled, CareLocationCountry careLocationCountry, List<Guid> leafletReferenceLibraryIds, List<Guid> studyLeafletIds = null, List<Guid> additionalLeafletIds = null)
        {
            CareLocationName = careLocationName;
            CareLocationEntityID = careLocationEntityID;
            CareLocationTelephoneNumber = careLocationTelephoneNumber;
            MatNotesSmsRemindersEnabled = matNotesSmsRemindersEnabled;
            MatNotesEmailRemindersEnabled = matNotesEmailRemindersEnabled;
            MatNotesPrebookingEnabled = matNotesPrebookingEnabled;
            MatNotesFeedbackEnabled = matNotesFeedbackEnabled;
            MatNotesPushNotificationsEnabled = matNotesPushNotificationsEnabled;
            CareLocationCountry = careLocationCountry;
            LeafletReferenceLibraryIds = leafletReferenceLibraryIds;
            StudyLeafletIds = studyLeafletIds;
            AdditionalLeafletIds = additionalLeafletIds;
        }

        /// <summary>
        /// Builds a partial model: name, entity ID, telephone number, country and the reminder and
        /// push flags keep their defaults (null, empty Guid, false, Unknown).
        /// </summary>
        public CareLocationLocalPreferencesModel(bool matNotesPrebookingEnabled, bool matNotesFeedbackEnabled, List<Guid> leafletReferenceLibraryIds, List<Guid> studyLeafletIds, List<Guid> glossaryLibraryIds, List<Guid> additionalLeafletIds)
        {
            MatNotesPrebookingEnabled = matNotesPrebookingEnabled;
            MatNotesFeedbackEnabled = matNotesFeedbackEnabled;
            LeafletReferenceLibraryIds = leafletReferenceLibraryIds;
            StudyLeafletIds = studyLeafletIds;
            GlossaryLibraryIds = glossaryLibraryIds;
            AdditionalLeafletIds = additionalLeafletIds;
        }
    }
}
