/*
 * Groups contact details: care location numbers, a named midwife and number, an about text and an
 * optional profile picture identifier.
 */
using System;
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.HospitalContacts
{
	public class HospitalContacts
	{
		public HospitalContacts()
		{
		}

        /// <summary>
        /// The constructor does not create this list, so it is null until assigned.
        /// </summary>
        public List<CareLocation> ContactNumbers { get; set; }
		public string NamedMidwife { get; set; }
		public string MidwifeNumber { get; set; }
		public string About { get; set; }
		public Guid? ProfilePictureId { get; set; }
		
	}
}
