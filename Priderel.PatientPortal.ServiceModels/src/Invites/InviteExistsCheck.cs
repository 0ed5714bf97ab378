using System;

namespace Priderel.PatientPortal.ServiceModels.Invites
{
	/// <summary>
	/// Exists stays null until the check has been carried out.
	/// </summary>
	public class InviteExistsCheck
	{
		public Guid InviteId { get; set; }
		public Guid EntityId { get; set; }			// We might have multiple invites for different patients, but the same InviteId
		public DateTime CreatedOn { get; set; }
		public bool? Exists { get; set; }

		public InviteExistsCheck() { }

		public InviteExistsCheck(Guid inviteId, Guid entityId, DateTime createdOn)
		{
			InviteId = inviteId;
			EntityId = entityId;
			CreatedOn = createdOn;
		}
	}
}
