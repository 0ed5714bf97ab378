/*
 * Records an access to a leaflet by entity, Knibblet identifier, title and UTC time, with an
 * outcome flag and access type.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.Leaflets
{
	public class LeafletAccessedModel
	{
		public Guid EntityId { get; set; }
		public Guid KnibbletId { get; set; }
		public string Title { get; set; }
		public DateTime AccessedOnUtc { get; set; }
		public bool Success { get; set; }
		public LeafletAccessedModelType AccessType { get; set; }

		public LeafletAccessedModel() { }

		public LeafletAccessedModel(Guid entityId, Guid knibbletId, string title, DateTime accessedOnUtc)
		{
			EntityId = entityId;
			KnibbletId = knibbletId;
			Title = title;
			AccessedOnUtc = accessedOnUtc;
			// The constructor starts every access as NotSet and unsuccessful, so both must be set
			// afterwards to record any other outcome.
			AccessType = LeafletAccessedModelType.NotSet;
			Success = false;
		}
	}
}
