/*
 * Describes a signed-in user as a data contract: identity provider, ids, names, contact details,
 * the selected entity, the user's entity roles, several opt-in and consent flags, babies and
 * account state. The public constructor sets every member except MatNotesBabies. UserRolesResponse
 * is a plain pairing of a roles list with a selected entity id, and it has no data contract
 * attributes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Priderel.PatientPortal.ServiceModels.BabiesTimeline;
using Priderel.PatientPortal.ServiceModels.IdentityProviders;

namespace Priderel.PatientPortal.ServiceModels.Membership
{
	[DataContract]
	public class User
	{
		[DataMember]
		public IdentityProviderType IdentityProviderType { get; set; }

		[DataMember]
		public Guid UserId { get; set; }

		[DataMember]
		public string Forename { get; set; }

		[DataMember]
		public string Surname { get; set; }

		[DataMember]
		public string EmailAddress { get; set; }

		[DataMember]
		public string MobilePhone { get; set; }

		/// <summary>
		/// Nothing in this class ties this id to an entry in EntityRoles; any such check happens
		/// elsewhere.
		/// </summary>
		[DataMember]
		public Guid SelectedEntityId { get; set; }

		/// <summary>
		/// Starts as an empty list, so a User made through the protected constructor still has a
		/// usable EntityRoles.
		/// </summary>
		EntityRolesList _entityRoles = new EntityRolesList();

		[DataMember]
		public EntityRolesList EntityRoles { get => _entityRoles; set => _entityRoles = value; }

		[DataMember]
		public bool MatNotesSmsOptIn { get; set; }

		[DataMember]
		public bool MatNotesAppointmentReminderEmailOptIn { get; set; }

		[DataMember]
		public bool MatNotesAppointmentReminderPushNotificationOptIn { get; set; }

		[DataMember]
		public bool MatNotesMaternityCarePushNotificationOptIn { get; set; }

		[DataMember]
		public bool ConsentGivenToBeContacted { get; set; }

		/// <summary>
		/// No constructor sets this, so it stays null until assigned.
		/// </summary>
		[DataMember]
		public List<BabyModel> MatNotesBabies { get; set; }

		[DataMember]
		public bool AccountIsDisabled { get; set; }

		[DataMember]
		public bool AccountRequiresPasswordReset { get; set; }

		/// <summary>
		/// Leaves EntityRoles as the empty list and every other reference member null.
		/// </summary>
		protected User(){ }

		public User(IdentityProviderType identityProviderType,
					Guid userId,
					string forename,
					string surname,
					string emailAddress,
					string mobilePhone,
					Guid selectedEntityId,
					EntityRolesList entityRoles,
					bool matNotesSmsOptIn,
					bool matNotesAppointmentReminderEmailOptIn,
					bool matNotesAppointmentReminderPushNotificationOptIn,
					bool matNotesMaternityCarePushNotificationOptIn,
					bool consentGivenToBeContacted,
					bool accountIsDisabled,
					bool accountRequiresPasswordReset)
		{
			IdentityProviderType = identityProviderType;
			UserId = userId;
			Forename = forename;
			Surname = surname;
			EmailAddress = emailAddress;
			MobilePhone = mobilePhone;
			SelectedEntityId = selectedEntityId;
			// Stores the caller's list itself, so a null argument leaves EntityRoles null.
			EntityRoles = entityRoles;
			MatNotesSmsOptIn = matNotesSmsOptIn;
			MatNotesAppointmentReminderEmailOptIn = matNotesAppointmentReminderEmailOptIn;
			MatNotesAppointmentReminderPushNotificationOptIn = matNotesAppointmentReminderPushNotificationOptIn;
			MatNotesMaternityCarePushNotificationOptIn = matNotesMaternityCarePushNotificationOptIn;
			ConsentGivenToBeContacted = consentGivenToBeContacted;
			AccountIsDisabled = accountIsDisabled;
			AccountRequiresPasswordReset = accountRequiresPasswordReset;
		}
	}

	public class UserRolesResponse
	{
		public EntityRolesList EntityRoles { get; set; }
		public Guid SelectedEntityId { get; set; }
	}
}
