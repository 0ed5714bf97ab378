/*
 * Contract for account work: email/password login, session refresh, PIN storage, verification
 * codes, logout, switching the selected entity and resolving demographic drift. Methods that take
 * a CancellationToken call the network and can be cancelled.
 */
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Models.Auth;
using Priderel.PatientPortal.ServiceModels.IdentityProviders.Account;
using Priderel.PatientPortal.ServiceModels.Register;
using System;
using System.Threading;
using BadgerNotes.Services.WebServices.Http;
using System.Threading.Tasks;

namespace BadgerNotes.Services.Interfaces
{
    public interface IAuthService
    {
        Task<bool> LogIn(string email, string password, CancellationToken cancellationToken);

        Task<RefreshSessionResult> RefreshSession(CancellationToken cancellationToken);

        Task SavePin(string pin);

        Task<IMobileUser?> GetCurrentUserCredentials();

        Task<SendVerificationCodeResponse> SendVerificationCode(string email, string password, CancellationToken cancellationToken); 

        /// <summary>
        /// Returns a Result wrapper, so callers check Success and Message before they use the
        /// response value.
        /// </summary>
        Task<Result<VerifyCodeResponse>> VerifyUserAsync(Guid entityId, string verificationCode, CancellationToken cancellationToken);

        Task LogOut();

        string GetPasswordUrl();

        /// <summary>
        /// publishEntityChangedMessage defaults to true. Pass false to switch entity without
        /// publishing the change message.
        /// </summary>
        Task ChangeSelectedEntity(Guid selectedEntityId, bool publishEntityChangedMessage = true);

        Task UpdateUserCredentialsAsync(IMobileUser mobileUser);

        /// <summary>
        /// Returns Result&lt;bool&gt;, so failure detail comes back in Message rather than through
        /// a thrown exception.
        /// </summary>
        Task<Result<bool>> DriftCheckResolutionAsync(ResolveDemographicDrift model, CancellationToken cancellationToken);
    }
}
