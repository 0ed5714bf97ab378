/*
 * Data contracts for a friends-and-family view: a model holding invite, registered-user and role
 * lists, and two record types that share identity, contact, invitation-date and entity fields
 * through a common base. Only members marked DataMember take part in data contract serialization.
 * Invites add the offered role, and registered users add four access and enablement flags.
 */
using System;
using System.Runtime.Serialization;
using Priderel.PatientPortal.ServiceModels.Security;

namespace Priderel.PatientPortal.ServiceModels.Membership
{
	[DataContract]
	public class FriendsAndFamilyModel
	{
		/// <summary>
		/// Starts every list empty, so a newly built model can be filled or serialized without null
		/// checks.
		/// </summary>
		public FriendsAndFamilyModel()
		{
			Invites = new System.Collections.Generic.List<FriendsAndFamilyInvite>();
			Users = new System.Collections.Generic.List<FriendsAndFamilyRegisteredUser>();
			// Role itself carries no DataContract attributes, unlike the other types here.
			Roles = new System.Collections.Generic.List<Role>();
		}

		[DataMember]
		public System.Collections.Generic.List<FriendsAndFamilyInvite> Invites { get; set; }
		[DataMember]
		public System.Collections.Generic.List<FriendsAndFamilyRegisteredUser> Users { get; set; }
		[DataMember]
		public System.Collections.Generic.List<Role> Roles { get; set; }
	}

	[DataContract]
	public class FriendsAndFamilyBase
	{
		[DataMember]
		public Guid Id { get; set; }
		[DataMember]
		public string FullName { get; set; }
		[DataMember]
		public string Email { get; set; }
		[DataMember]
		public string MobileNumber { get; set; }
		/// <summary>
		/// Kept in the base class, so both pending invites and registered users carry it.
		/// </summary>
		[DataMember]
		public DateTime InvitedOn { get; set; }
		[DataMember]
		public Guid EntityId { get; set; }
		[DataMember]
		public string EntityName { get; set; }
	}

	/// <summary>
	/// An invitation that names the role being offered, both by id and by description.
	/// </summary>
	[DataContract]
	public class FriendsAndFamilyInvite : FriendsAndFamilyBase
	{
		[DataMember]
		public Guid RoleId { get; set; }
		[DataMember]
		public string RoleDescription { get; set; }
	}

	/// <summary>
	/// A registered user with separate diary and report access flags, alongside the matching
	/// enabled flags.
	/// </summary>
	[DataContract]
	public class FriendsAndFamilyRegisteredUser : FriendsAndFamilyBase
	{
		[DataMember]
		public bool HasDiaryAccess { get; set; }
		[DataMember]
		public bool HasReportAccess { get; set; }
		[DataMember]
		public bool BabyDiaryReportsEnabled { get; set; }
		[DataMember]
		public bool BabyDiaryDiaryEnabled { get; set; }
	}
}
