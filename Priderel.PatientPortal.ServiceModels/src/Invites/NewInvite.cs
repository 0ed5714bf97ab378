/*
 * Data contract types for new invites: NewInvite carries one invitee's names, security phrase,
 * email and mobile, creator, creation time and two consent flags, and NewInvites wraps a list of
 * them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Priderel.PatientPortal.ServiceModels.Invites
{
	[DataContract]
	public class NewInvite
	{
		[DataMember]
		public Guid EntityId { get; set; }
		[DataMember]
		public string Forename { get; set; }
		[DataMember]
		public string Surname { get; set; }
		[DataMember]
		public string SecurityPhrase { get; set; }
		[DataMember]
		public string EmailAddress { get; set; }
		[DataMember]
		public string MobilePhone { get; set; }
		[DataMember]
		public Guid CreatedBy { get; set; }
		[DataMember]
		public DateTime CreatedOn { get; set; }
		[DataMember]
		public bool ConsentGivenToBeContacted { get; set; }
		[DataMember]
		public bool ConsentGivenToReceivePushNotifications { get; set; }

		public NewInvite()
		{
		}
	}

	[DataContract]
	public class NewInvites
	{
		[DataMember]
		public List<NewInvite> Invites { get; set; }

		/// <summary>
		/// The list is created here, so an instance built by this constructor starts with an empty
		/// list rather than null.
		/// </summary>
		public NewInvites()
		{
			this.Invites = new List<NewInvite>();
		}
	}
}
