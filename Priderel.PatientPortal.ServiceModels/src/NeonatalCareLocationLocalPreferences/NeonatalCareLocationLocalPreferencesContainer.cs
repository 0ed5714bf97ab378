/*
 * Wrapper holding one neonatal preferences model.
 */
namespace Priderel.PatientPortal.ServiceModels.NeonatalCareLocationLocalPreferences
{
	public class NeonatalCareLocationLocalPreferencesContainer
	{
		public NeonatalCareLocationLocalPreferencesModel Preferences { get; set; }
	}
}
