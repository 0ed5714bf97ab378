/*
 * Carries one antenatal summary: its entity identifier, comment text and saved flag.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.HealthRecord
{
	public class AntenatalSummaryModel
	{
		public Guid EntityId { get; set; }
		public string Comments { get; set; }
		public bool Saved { get; set; }
	}
}
