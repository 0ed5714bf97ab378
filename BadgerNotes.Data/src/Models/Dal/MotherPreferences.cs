using BadgerNotes.Data.Models.Interfaces;
using SQLite;

namespace BadgerNotes.Data.Models.Dal
{
    public class MotherPreferences
    {
        /// <summary>
        /// Parameterless constructor lets SQLite-net build instances when reading rows.
        /// </summary>
        public MotherPreferences()
        { }

        /// <summary>
        /// Sets both stored values in one step for new rows.
        /// </summary>
        public MotherPreferences(Guid pregnancyEntityId, string primaryLanguageCode)
        {
            PregnancyEntityId = pregnancyEntityId;
            PrimaryLanguageCode = primaryLanguageCode;
        }

        /// <summary>
        /// Pregnancy Entity Id.
        /// </summary>
        [PrimaryKey]
        public Guid PregnancyEntityId { get; set; }

        /// <summary>
        /// Flag PrimaryLanguageCode which indicates the user's preferred language.
        /// </summary>
        public string PrimaryLanguageCode { get; set; }
    }
}
