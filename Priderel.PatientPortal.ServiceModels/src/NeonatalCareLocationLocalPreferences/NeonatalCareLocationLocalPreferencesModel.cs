/*
 * Preferences for a neonatal care location: country, location entity id, two baby diary enable
 * flags and glossary and leaflet library id lists. The parameterless constructor leaves both lists
 * null. The full constructor stores the caller's list objects without copying them, so later
 * changes to those lists show through here.
 */
using System;
using System.Collections.Generic;
using Priderel.PatientPortal.ServiceModels.CareLocationLocalPreferences;

namespace Priderel.PatientPortal.ServiceModels.NeonatalCareLocationLocalPreferences
{
	public class NeonatalCareLocationLocalPreferencesModel
	{
		public CareLocationCountry CareLocationCountry { get; set; }
		public Guid CareLocationEntityId { get; set; }
		public bool BabyDiaryDiaryEnabled { get; set; }
		public bool BabyDiaryReportsEnabled { get; set; }
		public List<Guid> GlossaryLibraryIds { get; set; }
		public List<Guid> LeafletLibraryIds { get; set; }

		public NeonatalCareLocationLocalPreferencesModel()
		{
		}

		public NeonatalCareLocationLocalPreferencesModel(CareLocationCountry careLocationCountry,
														 Guid careLocationEntityId,
														 bool babyDiaryDiaryEnabled,
														 bool babyDiaryReportsEnabled,
														 List<Guid> glossaryLibraryIds,
														 List<Guid> leafletLibraryIds)
		{
			CareLocationCountry = careLocationCountry;
			CareLocationEntityId = careLocationEntityId;
			BabyDiaryDiaryEnabled = babyDiaryDiaryEnabled;
			BabyDiaryReportsEnabled = babyDiaryReportsEnabled;
			GlossaryLibraryIds = glossaryLibraryIds;
			LeafletLibraryIds = leafletLibraryIds;
		}
	}
}
