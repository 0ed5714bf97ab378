using System;

namespace Priderel.PatientPortal.ServiceModels.IdentityProviders
{
	/// <summary>
	/// Sign-in request. The same app instance must be used with the same user.
	/// </summary>
	public class MobileAppLoginInput
	{
		public Guid UserId { get; set; }
		public IdentityProviderType IdentityProviderType { get; set; }
		public string RefreshToken { get; set; } //Only used for external identity providers, null otherwise
		public Guid AppInstanceId { get; set; } //Used to check that this app instance was only used for the correct user

		protected MobileAppLoginInput() { }

		public MobileAppLoginInput(Guid userId, IdentityProviderType identityProviderType, string refreshToken, Guid appInstanceId)
		{
			UserId = userId;
			IdentityProviderType = identityProviderType;
			RefreshToken = refreshToken;
			AppInstanceId = appInstanceId;
		}
	}
}
