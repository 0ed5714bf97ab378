/*
 * Carries an app instance identifier, identity provider type and refresh token together; the
 * public constructor sets all three, while the protected parameterless one leaves them at their
 * defaults.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.IdentityProviders.Account
{
	public class ResolveDemographicDrift
	{
		public Guid AppInstanceId { get; set; }
		public IdentityProviderType IdentityProviderType { get; set; }
		public string RefreshToken { get; set; }
		
		protected ResolveDemographicDrift()
		{ }

		public ResolveDemographicDrift(Guid appInstanceId, IdentityProviderType identityProviderType, string refreshToken)
		{
			AppInstanceId = appInstanceId;
			IdentityProviderType = identityProviderType;
			RefreshToken = refreshToken;
		}
	}
}
