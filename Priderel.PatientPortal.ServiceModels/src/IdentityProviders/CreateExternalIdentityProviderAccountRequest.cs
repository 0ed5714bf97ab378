/*
 * Request payload pairing an app instance and an invite with a refresh token; the public
 * constructor sets all three fields, while the protected one leaves them at their defaults.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.IdentityProviders
{
	public class CreateExternalIdentityProviderAccountRequest
	{
		public Guid AppInstanceId { get; set; }
		public Guid InviteId { get; set; }
		public string RefreshToken { get; set; }

		protected CreateExternalIdentityProviderAccountRequest()
		{}

		public CreateExternalIdentityProviderAccountRequest(Guid appInstanceId, Guid inviteId, string refreshToken)
		{
			AppInstanceId = appInstanceId;
			InviteId = inviteId;
			RefreshToken = refreshToken;
		}
	}
}
