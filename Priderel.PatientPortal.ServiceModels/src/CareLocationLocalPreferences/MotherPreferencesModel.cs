/*
 * Holds a mother's primary language code, which must be given when the object is created.
 */
namespace Priderel.PatientPortal.ServiceModels.CareLocationLocalPreferences
{
    public class MotherPreferencesModel
    {
        public string PrimaryLanguageCode { get; set; }

        public MotherPreferencesModel(string primaryLanguageCode)
        {
            PrimaryLanguageCode = primaryLanguageCode;
        }
    }
}
