namespace Priderel.PatientPortal.ServiceModels.CareLocationLocalPreferences
{
    /// <summary>
    /// Wraps a unit's preferences together with the mother's own preferences.
    /// </summary>
    public class CareLocationLocalPreferencesContainer
    {
        public CareLocationLocalPreferencesModel Preferences { get; set; }

        /// <summary>
        /// This will only be populated for midwives
        /// </summary>
        public MotherPreferencesModel MothersPreferences { get; set; }
    }
}
