/*
 * Wraps a mother-registration data item group with its entity id, read-only flag and title, plus
 * two country flags. The four-argument constructor does not set the country flags, so both stay
 * false unless assigned afterwards.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup
{
	public class MaternityNotesMotherRegistrationContainer
	{
		public Guid EntityId { get; set; }
		public DataItemGroupViewModel DIGViewModel { get; set; }
		public bool DigIsReadOnly { get; set; }
		public string Title { get; set; }

		public bool MotherInScotland { get; set; }

		public bool MotherInNewZealand { get; set; }

		public MaternityNotesMotherRegistrationContainer()
		{
			// Constructor required for iOS
		}

		public MaternityNotesMotherRegistrationContainer(Guid entityId,
														 DataItemGroupViewModel digViewModel,
														 bool digIsReadOnly,
														 string title)
		{
			EntityId = entityId;
			DIGViewModel = digViewModel;
			DigIsReadOnly = digIsReadOnly;
			Title = title;
		}
	}
}
