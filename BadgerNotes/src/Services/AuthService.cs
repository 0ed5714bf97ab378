/*
 * Handles sign-in, registration by verification code and the locally stored current user by
 * combining the HTTP service with the mobile user repository. SendVerificationCode is the step
 * that writes a new current user record, with the server's user id, username and password. SavePin
 * and ChangeSelectedEntity then read that stored record, change one field and write it back.
 * LogOut wipes the repository and the HTTP cookies. ChangeSelectedEntity also tells the rest of
 * the app through the Prism event aggregator, on the main thread.
 */
using Priderel.PatientPortal.ServiceModels.Register;
using Priderel.PatientPortal.ServiceModels;
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Helpers;
using BadgerNotes.Models;
using BadgerNotes.Services.WebServices.Http;
using BadgerNotes.Services.WebServices.Http.Interfaces;
using BadgerNotes.Services.Interfaces;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BadgerNotes.Models.Auth;
using Prism.Services;
using Priderel.PatientPortal.ServiceModels.IdentityProviders.Account;
using System.Threading;
using System.Net.Http;
using RestSharp;
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Models.MessageTypes;

namespace BadgerNotes.Services
{
    public class AuthService : IAuthService
    {
        private readonly IHttpService _httpService;
        private readonly IMobileUserRepository _mobileUserRepository;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDeviceService _deviceService;

        public AuthService(
           IMobileUserRepository mobileUserRepository,
            IHttpService httpService,
            IEventAggregator eventAggregator,
            IDeviceService deviceService)
        {
            _httpService = httpService;
            _mobileUserRepository = mobileUserRepository;
            _eventAggregator = eventAggregator;
            _deviceService = deviceService;
        }

        /// <summary>
        /// Reads the stored user, which may be null when nothing is stored.
        /// </summary>
        public async Task<IMobileUser?> GetCurrentUserCredentials()
        {
            return await _mobileUserRepository.GetCurrentUser();
        }

        /// <summary>
        /// Deletes every locally stored user record first, then drops the HTTP cookies.
        /// </summary>
        public async Task LogOut()
        {
            await _mobileUserRepository.DeleteAllDataAsync().ConfigureAwait(false);
            await _httpService.ClearCurrentCookiesAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Passes isPreLoginRequest false, so this call counts as the user's real login rather than
        /// a pre-login request.
        /// </summary>
        public async Task<bool> LogIn(string username, string password, CancellationToken cancellationToken)
        {
            return await _httpService.LoginUserAsync(username, password, cancellationToken, isPreLoginRequest: false);
        }

        /// <summary>
        /// Reads, edits and rewrites the whole current user record, so any other fields already
        /// stored are kept.
        /// </summary>
        public async Task SavePin(string pin)
        {
            var mobileUser = await _mobileUserRepository.GetCurrentUser();

            mobileUser.Passcode = pin;

            await _mobileUserRepository.SetCurrentUser(mobileUser);
        }

        public async Task<RefreshSessionResult> RefreshSession(CancellationToken cancellationToken)
        {
            return await _httpService.RefreshSessionAsync(cancellationToken);
        }

        public async Task<SendVerificationCodeResponse> SendVerificationCode(string username, string password, CancellationToken cancellationToken)
        {
            // The keys are the form field names sent in the request body.
            var request = new Dictionary<string, string>
            {
                {"UserName",        username},
                {"Password",        password}
            };

            var result = await _httpService.Post<SendVerificationCodeResponse>(
               "api/RegisterApi/SendVerificationCode",
               request,
               cancellationToken,
               false
           );

            // The current user is stored only when the call succeeded and returned a payload. Its
            // Id is the server's UserId as a string.
            if (result.Success && result.Value != null)
            {
                var mobileUser = new MobileUser
                {
                    Id = result.Value.UserId.ToString(),
                    Username = username,
                    Password = password
                };

                await _mobileUserRepository.SetCurrentUser(mobileUser).ConfigureAwait(false);
            }

            // Only the payload is returned and the success flag is not passed on.
            return result.Value;
        }

        /// <summary>
        /// Unlike SendVerificationCode, this returns the whole Result so the caller can check
        /// Success itself. Nothing is stored locally here.
        /// </summary>
        public async Task<Result<VerifyCodeResponse>> VerifyUserAsync(Guid entityId, string verificationCode, CancellationToken cancellationToken)
        {
            var request = new Dictionary<string, string>
            {
                {"Type",              "User"},
                {"EntityId",          entityId.ToString()},
                {"VerificationCode",  verificationCode}
            };

            var result = await _httpService.Post<VerifyCodeResponse>(
               "api/RegisterApi/VerifyVerificationCode",
               request,
               cancellationToken,
               false
           );

            return result;
        }

        /// <summary>
        /// The path is appended straight onto BaseUrl with no separator, so BaseUrl has to end with
        /// a slash for the address to be well formed.
        /// </summary>
        public string GetPasswordUrl()
        {
            return _httpService.BaseUrl + "Account/ForgottenPassword";
        }

        public async Task ChangeSelectedEntity(Guid selectedEntityId, bool publishEntityChangedMessage = true)
        {
            var currentUser = await _mobileUserRepository.GetCurrentUser();

            // The new id is saved before the message goes out, so any subscriber that re-reads the
            // user already sees it.
            currentUser.SelectedEntityId = selectedEntityId;

            await _mobileUserRepository.UpdateCurrentUser(currentUser);
            // Subscribers run on the main thread and receive the name "IMobileUser" as the
            // payload. Callers can pass false to update the id without notifying them.
            if (publishEntityChangedMessage)
                _deviceService
                .BeginInvokeOnMainThread(() => _eventAggregator.GetEvent<SelectedEntityChangedMsg>().Publish(nameof(IMobileUser)));
        }

        public async Task UpdateUserCredentialsAsync(IMobileUser mobileUser)
        {
            await _mobileUserRepository.UpdateCurrentUser(mobileUser).ConfigureAwait(false);
        }

        public async Task<Result<bool>> DriftCheckResolutionAsync(ResolveDemographicDrift model, CancellationToken cancellationToken)
        {
            return await _httpService.Post<bool>("api/ExternalIdentityProviderAccountApi/DriftCheckResolution", model, cancellationToken, false);
        }
    }
}
