/*
 * One pregnancy record with its entity and care location, open and closing dates, gravida and
 * babies. DateClosed and Gravida are nullable. The parameterless constructor leaves Babies null,
 * and the full constructor stores the given list itself.
 */
using System;
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.Pregnancies
{
	public class PregnancyModel
	{
		public Guid EntityId { get; set; }
		public Guid CareLocationId { get; set; }
		public DateTime DateOpened { get; set; }
		public DateTime? DateClosed { get; set; }
		public int? Gravida { get; set; }
		public List<Baby> Babies { get; set; }

		public PregnancyModel()
		{
			// Constructor required for iOS
		}

		public PregnancyModel(Guid entityId,
							  Guid careLocationId,
							  DateTime dateOpened,
							  DateTime? dateClosed,
							  int? gravida,
							  List<Baby> babies)
		{
			EntityId=entityId;
			CareLocationId=careLocationId;
			DateOpened=dateOpened;
			DateClosed=dateClosed;
			Gravida=gravida;
			Babies=babies;
		}
	}
}
