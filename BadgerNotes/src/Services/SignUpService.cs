/*
 * Drives invite-based registration against the server's RegisterApi and
 * ExternalIdentityProviderRegisterApi endpoints, posting string dictionaries or request models
 * through IHttpService. The email path runs SignUpAsync, SendVerificationCode, VerifyUserAsync and
 * then the password CreateAccountAsync. SignUpAsync saves the email under the secure-storage key
 * "username", and CreateAccountAsync reads it back to build the local MobileUser and then blanks
 * it. The third-party path reads an "InviteId" from secure storage, creates the account with the
 * app instance id and a refresh token, and hands any returned cookie to the HTTP service. Both
 * account paths save the new user as current through IMobileUserRepository.
 */
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Models.Auth;
using BadgerNotes.Models.Http;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using Priderel.PatientPortal.ServiceModels.ApiResponses;
using Priderel.PatientPortal.ServiceModels.IdentityProviders;
using Priderel.PatientPortal.ServiceModels.Log.RegistrationJourney;
using Priderel.PatientPortal.ServiceModels.Register;
using Priderel.PatientPortal.ServiceModels.Security.VerificationCodes;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Storage;

namespace BadgerNotes.Services
{
    /// <summary>
    /// Keeps no state of its own besides the injected services; the state shared between calls
    /// lives in secure storage.
    /// </summary>
    public class SignUpService : ISignUpService
    {
        private readonly IHttpService _httpService;
        private readonly ISecureStorage _secureStorage;
        private readonly IMobileUserRepository _mobileUserRepository;
        private readonly IAppInstanceService _appInstanceService;

        public SignUpService(
            IMobileUserRepository mobileUserRepository,
            IHttpService httpService,

            ISecureStorage secureStorage,
            IAppInstanceService appInstanceService)
        {
            _httpService = httpService;
            _secureStorage = secureStorage;
            _mobileUserRepository = mobileUserRepository;
            _appInstanceService = appInstanceService;
        }

        /// <summary>
        /// this method check user and sign up their 
        /// </summary>
        public async Task<Result<SignUpResponse>> SignUpAsync(string email, string securityPhrase, CancellationToken cancellationToken)
        {
            // Saved before the request, so the email is stored even when the invite check fails;
            // each later call overwrites it.
            await _secureStorage.SetAsync("username", email);

            var body = new Dictionary<string, string>
            {
                {"Email",email },
                {"SecurityPhrase",securityPhrase }

            };

            // The Result is returned unchanged, so callers check Success and Value themselves.
            return await _httpService.Post<SignUpResponse>("api/RegisterApi/CheckInvite", body, cancellationToken, false);
        }

        /// <summary>
        /// Set the RegistrationJourneyExternalIdentityProviderLog Type, as they would have selected the relevant button
        /// on the mobile UI prior to selecting their 3rd Party authentication provider.
        /// </summary>
        public async Task<bool> SetRegistrationJourneyExternalIdentityProviderTypeAsync(IdentityProviderTypeSelection model, CancellationToken cancellationToken)
        {
            var result = await _httpService.Post<BaseApiResponse>("api/ExternalIdentityProviderRegisterApi/RegistrationJourneyLogUpdateIdentityProviderType", model, cancellationToken, false).ConfigureAwait(false);

            // A successful call with a body returns the server's own Success flag, which may still
            // be false; a failed call or one with no value throws with the Result's Message.
            if (result.Success && result.HasValue)
            {
                return result.Value.Success;
            }

            throw new Exception(result.Message);
        }

        /// <summary>
        /// Send email verification code to registered user
        /// </summary>
        public async Task<VerificationCodeSendResult> SendVerificationCode(string email, string securityPhrase, CancellationToken cancellationToken)
        {
            var body = new Dictionary<string, string>
            {
                {"Email",email },
                {"SecurityPhrase",securityPhrase }
            };

            // Only Value is handed back; the Result's Success and Message do not reach the caller.
            return (await _httpService.Post<VerificationCodeSendResult>("api/RegisterApi/SendInviteVerificationCode", body, cancellationToken, false)).Value;
        }
        /// <summary>
        /// Verify user to log into new account
        /// </summary>
        /// <param name="inviteId">inviteId</param>
        /// <param name="verificationCode">verificationCode</param>
        public async Task<Result<VerifyCodeResponse>> VerifyUserAsync(Guid inviteId, string verificationCode, CancellationToken cancellationToken)
        {
            // Type is fixed to "Invite", and the invite id is sent as its GUID string under
            // EntityId.
            var body = new Dictionary<string, string>
            {
                {"Type","Invite" },
                {"EntityId",inviteId.ToString() },
                {"VerificationCode",verificationCode }
            };

            return await _httpService.Post<VerifyCodeResponse>("api/RegisterApi/VerifyVerificationCode", body, cancellationToken, false);
        }
        /// <summary>
        /// Create account
        /// </summary>
        public async Task<Result<CreateAccountResponse>> CreateAccountAsync(Guid inviteId, string verificationCode, string password, string passwordConfirm, CancellationToken cancellationToken, string passcode = null)
        {
            // Password and confirmation are both sent as given; they are not compared here, so a
            // mismatch is left to the server to report.
            var body = new Dictionary<string, string>
            {
                {"InviteId",inviteId.ToString() },
                {"VerificationCode",verificationCode },
                {"Password",password },
                {"ConfirmPassword",passwordConfirm }
            };

            var result = await _httpService.Post<CreateAccountResponse>("api/RegisterApi/CreateAccount", body, cancellationToken, false);
            // The local user is created only when the call succeeded and returned a body;
            // otherwise the Result comes back with nothing stored.
            if (result.Success && result.Value != null)
            {
                // Reads the email SignUpAsync saved; if SignUpAsync was not run on this device
                // first, Username gets whatever GetAsync returns for that key.
                var email = await _secureStorage.GetAsync("username");
                var user = new MobileUser
                {
                    Id = result.Value.UserId.ToString(),
                    Username = email,
                    Password = password,
                };

                // A null passcode leaves Passcode at the MobileUser default.
                if (passcode != null)
                {
                    user.Passcode = passcode;
                }

                await _mobileUserRepository.SetCurrentUser(user).ConfigureAwait(false);
                // Blanked only after the user is saved, so a failed create keeps the email in
                // place for a retry.
                await _secureStorage.SetAsync("username", string.Empty);
            }

            return result;
        }

        /// <summary>
        /// Create account if it is third party authentication
        /// </summary>
        public async Task<Result<CreateExternalIdentityProviderAccountResponse>> CreateAccountAsync(string refreshToken, CancellationToken cancellationToken, string passcode = null)
        {
            // Expects an InviteId saved earlier as a GUID string; Guid.Parse throws if it is
            // missing or not a valid GUID.
            var inviteId = await SecureStorage.GetAsync("InviteId");
            // The request carries the app instance id, the parsed invite id and the refresh token
            // from the external provider.
            var request = new CreateExternalIdentityProviderAccountRequest(await _appInstanceService.GetAppInstanceIdAsync().ConfigureAwait(false), Guid.Parse(inviteId), refreshToken);
            var result = await _httpService.Post<CreateExternalIdentityProviderAccountResponse>("api/ExternalIdentityProviderRegisterApi/CreateAccount", request, cancellationToken, false);

            if (result.Success && result.Value != null)
            {
                // Only Id is set, as this path has no email or password to keep.
                var user = new MobileUser
                {
                    Id = result.Value.UserId.ToString(),
                };

                if (passcode != null)
                {
                    user.Passcode = passcode;
                }

                // Saved before the cookie step, so the user record exists even when the response
                // has no cookie.
                await _mobileUserRepository.SetCurrentUser(user).ConfigureAwait(false);

                // now set the http cookie
                if (result.Value.Cookie != null)
                {
                    // Passes the server-issued cookie to the HTTP service; skipped when the
                    // response carries none.
                    await _httpService.SetClientWithCookie(result.Value.Cookie);
                }
            }

            return result;
        }
    }
}
