/*
 * Returns a user identifier with a cookie and refresh token; the public constructor sets all
 * three, while the protected parameterless one leaves them unset.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.IdentityProviders
{
	public class CreateExternalIdentityProviderAccountResponse
	{
		public Guid UserId { get; set; }
		public string Cookie { get; set; }
		public string RefreshToken { get; set; }

		protected CreateExternalIdentityProviderAccountResponse()
		{ }

		public CreateExternalIdentityProviderAccountResponse(Guid userId, string cookie, string refreshToken)
		{
			UserId = userId;
			Cookie = cookie;
			RefreshToken = refreshToken;
		}
	}
}
