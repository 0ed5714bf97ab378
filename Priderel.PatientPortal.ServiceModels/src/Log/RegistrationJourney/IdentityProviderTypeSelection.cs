/*
 * Pairs an invite identifier with an identity provider type; the public constructor sets both,
 * while the protected parameterless one leaves them at their defaults.
 */
using System;
using Priderel.PatientPortal.ServiceModels.IdentityProviders;

namespace Priderel.PatientPortal.ServiceModels.Log.RegistrationJourney
{
	public class IdentityProviderTypeSelection
	{
		public Guid InviteId { get; set; }
		public IdentityProviderType IdentityProviderType { get; set; }
		
		protected IdentityProviderTypeSelection() { }

		public IdentityProviderTypeSelection(Guid inviteId, IdentityProviderType identityProviderType)
		{
			InviteId = inviteId;
			IdentityProviderType = identityProviderType;
		}
	}
}
