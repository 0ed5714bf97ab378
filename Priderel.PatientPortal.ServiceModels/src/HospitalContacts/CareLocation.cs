/*
 * Describes a care location by identifier, name and optional telephone number text; the three
 * constructors set progressively more of these, and any field a constructor skips keeps its
 * default.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.HospitalContacts
{
	public class CareLocation
	{
		public CareLocation() { }

		/// <summary>
		/// Leaves TelephoneNumbers null.
		/// </summary>
		public CareLocation(Guid locationId, string locationName)
		{
			LocationId = locationId;
			LocationName = locationName;
		}

		public CareLocation(Guid locationId, string locationName, string telephoneNumbers)
		{
			LocationId = locationId;
			LocationName = locationName;
			TelephoneNumbers = telephoneNumbers;
		}

		public Guid LocationId { get; set; }
		public string LocationName { get; set; }
		public string TelephoneNumbers { get; set; }
	}
}
