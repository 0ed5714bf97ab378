/*
 * Response shapes for account creation, login, verification code sending, sign-up and
 * verification. Most are plain property bags. SignUpResponse also records the invite id, whether
 * the user already has an account and, with the second constructor, the enabled external identity
 * provider types.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.Register
{
    public class CreateAccountResponse
    {
        public Guid UserId { get; set; }
    }


    public class LoginResponseModel
    {
        public Guid UserId { get; set; }
    }

    
    public class SendVerificationCodeResponse
    {
        public bool Sent { get; set; }
        public Guid UserId { get; set; }
    }
    

    public class SignUpResponse
    {
        /// <summary>
        /// Protected, so outside code must supply at least the invite id and the account flag.
        /// </summary>
        protected SignUpResponse()
        {

        }

        /// <summary>
        /// Leaves EnabledExternalIdentityProviderTypes at its default value, which is the only
        /// difference from the three-argument constructor.
        /// </summary>
        public SignUpResponse(Guid inviteId,
                                bool userHasAccount)
        {
            InviteId = inviteId;
            UserHasAccount = userHasAccount;
        }

        public SignUpResponse(Guid inviteId,
                                bool userHasAccount,
                                IdentityProviders.EnabledExternalIdentityProviderTypes enabledExternalIdentityProviderTypes)
        {
            EnabledExternalIdentityProviderTypes = enabledExternalIdentityProviderTypes;
            InviteId = inviteId;
            UserHasAccount = userHasAccount;
        }

        public Guid InviteId { get; set; }
        public bool UserHasAccount { get; set; }
        public IdentityProviders.EnabledExternalIdentityProviderTypes EnabledExternalIdentityProviderTypes { get; set; }
    }


    public class VerifyResponse
    {
        public bool Verified { get; set; }
        public bool IsExistingUser { get; set; }
    }
}
