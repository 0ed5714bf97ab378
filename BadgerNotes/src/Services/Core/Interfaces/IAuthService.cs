/*
 * Declares sign-in, session refresh, PIN, verification code, sign-out and selected-entity
 * operations. The results come in different shapes: a plain bool from LogIn, a
 * RefreshSessionResult, and Result<T> wrappers for verification and drift resolution, so callers
 * check each one differently.
 */
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Models.Auth;
using BadgerNotes.Models.Http;
using Priderel.PatientPortal.ServiceModels.IdentityProviders.Account;
using Priderel.PatientPortal.ServiceModels.Register;

namespace BadgerNotes.Services.Core.Interfaces;

public interface IAuthService
{
    Task<bool> LogIn(string email, string password, CancellationToken cancellationToken);

    Task<RefreshSessionResult> RefreshSession(CancellationToken cancellationToken);

    Task SavePin(string pin);

    Task<IMobileUser> GetCurrentUserCredentials();

    Task<SendVerificationCodeResponse> SendVerificationCode(string email, string password, CancellationToken cancellationToken);

    Task<Result<VerifyCodeResponse>> VerifyUserAsync(Guid entityId, string verificationCode, CancellationToken cancellationToken);

    Task LogOut();

    string GetPasswordUrl();

    /// <summary>
    /// publishEntityChangedMessage defaults to true; pass false to switch the entity without that
    /// message.
    /// </summary>
    Task ChangeSelectedEntity(Guid selectedEntityId, bool publishEntityChangedMessage = true);

    Task UpdateUserCredentialsAsync(IMobileUser mobileUser);

    Task<Result<bool>> DriftCheckResolutionAsync(ResolveDemographicDrift model, CancellationToken cancellationToken);
}
