/*
 * Response holding one neonatal preferences container.
 */
namespace Priderel.PatientPortal.ServiceModels.NeonatalCareLocationLocalPreferences
{
	public class NeonatalCareLocationLocalPreferencesResponseModel
	{
		public NeonatalCareLocationLocalPreferencesContainer Container { get; set; }
	}
}
