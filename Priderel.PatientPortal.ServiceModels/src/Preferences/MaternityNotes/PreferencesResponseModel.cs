/*
 * Response holding one preferences container.
 */
namespace Priderel.PatientPortal.ServiceModels.Preferences.MaternityNotes
{
	public class PreferencesResponseModel
	{
		public PreferencesContainer Container { get; set; }
	}
}
