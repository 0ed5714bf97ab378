/*
 * Pairs care-location preferences with mother preferences. The only constructor takes both and
 * stores them as given, nulls included.
 */
using Priderel.PatientPortal.ServiceModels.CareLocationLocalPreferences;

namespace Priderel.PatientPortal.ServiceModels.Preferences.MaternityNotes
{
	public class PreferencesContainer
	{
		public CareLocationLocalPreferencesModel CareLocationPreferences { get; set; }
		public MotherPreferencesModel MotherPreferences { get; set; }

		public PreferencesContainer(CareLocationLocalPreferencesModel carelocationModel, MotherPreferencesModel motherModel)
		{
			CareLocationPreferences = carelocationModel;
			MotherPreferences = motherModel;
		}
	}
}
