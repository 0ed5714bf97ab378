/*
 * Response wrapper for one preferences container, which starts null.
 */
namespace Priderel.PatientPortal.ServiceModels.CareLocationLocalPreferences
{
    public class CareLocationLocalPreferencesResponseModel
    {
        public CareLocationLocalPreferencesContainer Container { get; set; }
    }
}
