/*
 * Handles account operations by pairing API calls made through IHttpService with the current
 * mobile user held in IMobileUserRepository. Registration runs SendVerificationCode, which saves a
 * new current user from the response, followed by VerifyUserAsync with the code the user received.
 * Saving a PIN and changing the selected entity both read the current user, change one field and
 * write it back. Logging out deletes local user data and then clears the HTTP cookies. Entity
 * changes can be announced to subscribers through the Prism event aggregator on the main thread.
 */
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Models.Auth;
using BadgerNotes.Models.Http;
using BadgerNotes.Models.MessageTypes;
using BadgerNotes.Services.Core.Interfaces;
using Priderel.PatientPortal.ServiceModels.IdentityProviders.Account;
using Priderel.PatientPortal.ServiceModels.Register;
using Microsoft.Maui.ApplicationModel;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace BadgerNotes.Services.Core
{
    public class AuthService : IAuthService
    {
        private readonly IHttpService _httpService;
        private readonly IMobileUserRepository _mobileUserRepository;
        private readonly IEventAggregator _eventAggregator;

        public AuthService(IMobileUserRepository mobileUserRepository, IHttpService httpService, IEventAggregator eventAggregator)
        {
            _httpService = httpService;
            _mobileUserRepository = mobileUserRepository;
            _eventAggregator = eventAggregator;
        }

        public async Task<IMobileUser> GetCurrentUserCredentials()
        {
            return await _mobileUserRepository.GetCurrentUser();
        }

        public async Task LogOut()
        {
            await _mobileUserRepository.DeleteAllDataAsync().ConfigureAwait(false);
            await _httpService.ClearCurrentCookiesAsync().ConfigureAwait(false);
        }

        public async Task<bool> LogIn(string username, string password, CancellationToken cancellationToken)
        {
            return await _httpService.LoginUserAsync(username, password, cancellationToken);
        }

        public async Task SavePin(string pin)
        {
            // Read-modify-write of the current user, so a current user must already exist; the PIN
            // is kept on that record as Passcode.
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
            var propertyList = new Dictionary<string, string>
            {
                { "UserName", username },
                { "Password", password }
            };

            var result = await _httpService.Post<SendVerificationCodeResponse>("api/RegisterApi/SendVerificationCode", propertyList, cancellationToken);
            // The local user is created only for a successful response with a value. It replaces
            // any current user with one carrying the server-issued UserId and the entered
            // credentials.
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

            // The value is returned even when the call failed, so callers must check the response
            // for null themselves.
            return result.Value;
        }

        public async Task<Result<VerifyCodeResponse>> VerifyUserAsync(Guid entityId, string verificationCode, CancellationToken cancellationToken)
        {
            // Type is fixed to User, so the code is checked against the user entity identified by
            // entityId.
            var propertyList = new Dictionary<string, string>
            {
                { "Type", "User" },
                { "EntityId", entityId.ToString() },
                { "VerificationCode", verificationCode }
            };

            return await _httpService.Post<VerifyCodeResponse>("api/RegisterApi/VerifyVerificationCode", propertyList, cancellationToken);
        }

        public string GetPasswordUrl()
        {
            // The path is appended to BaseUrl with no separator, so BaseUrl is expected to end
            // with a slash, as every Environments URL does.
            return $"{_httpService.BaseUrl}Account/ForgottenPassword";
        }

        public async Task ChangeSelectedEntity(Guid selectedEntityId, bool publishEntityChangedMessage = true)
        {
            var mobileUser = await _mobileUserRepository.GetCurrentUser();
            // The selection is saved before publishing, so subscribers that read the current user
            // see the new entity.
            mobileUser.SelectedEntityId = selectedEntityId;

            await _mobileUserRepository.UpdateCurrentUser(mobileUser);

            if (publishEntityChangedMessage)
            {
                // BeginInvokeOnMainThread queues the publish, so this method can return before
                // subscribers are notified. Passing false for publishEntityChangedMessage updates
                // the stored user silently.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    _eventAggregator.GetEvent<SelectedEntityChangedMsg>().Publish(nameof(IMobileUser));
                });
            }
        }

        public async Task UpdateUserCredentialsAsync(IMobileUser mobileUser)
        {
            await _mobileUserRepository.UpdateCurrentUser(mobileUser).ConfigureAwait(false);
        }

        public async Task<Result<bool>> DriftCheckResolutionAsync(ResolveDemographicDrift model, CancellationToken cancellationToken)
        {
            return await _httpService.Post<bool>("api/ExternalIdentityProviderAccountApi/DriftCheckResolution", model, cancellationToken);
        }
    }
}
