using BadgerNotes.Models.Auth;
using BadgerNotes.Models.Http;
using Priderel.PatientPortal.ServiceModels.IdentityProviders;
using Priderel.PatientPortal.ServiceModels.Log.RegistrationJourney;
using Priderel.PatientPortal.ServiceModels.Register;
using Priderel.PatientPortal.ServiceModels.Security.VerificationCodes;

namespace BadgerNotes.Services.Interfaces;

/// <summary>
/// Contract for the account sign-up journey: sign up with email and security phrase, resend the
/// code, verify it against the invite id, then create the account. CreateAccountAsync is
/// overloaded: one form takes the invite and code with a password pair for email registration, the
/// other takes an external identity provider refresh token. In both, passcode is optional and sits
/// after the cancellation token so it can default to null.
/// </summary>
public interface ISignUpService
{
  /// <summary>
  /// Signs a user up to a remote account
  /// </summary>
  /// <param name="email">Email address that the user will use to login</param>
  /// <param name="securityPhrase">Security phrase that the user will use to login</param>     
  /// <param name="cancellationToken">Cancellation token which will cancel the request.</param>
  Task<Result<SignUpResponse>> SignUpAsync(string email, string securityPhrase, CancellationToken cancellationToken);

  /// <summary>
  /// In the flow of signing up using second factor validation, we need to identify the external identity provider type. 
  /// This method is used to got the API to determine that value. 
  /// This will have no impact on the result if the user is already signed up.
  /// </summary>
  /// <param name="model">The identity provider selection model that was used to sign in.</param>
  /// <param name="cancellationToken">Cancellation token which will cancel the request.</param>
  Task<bool> SetRegistrationJourneyExternalIdentityProviderTypeAsync(IdentityProviderTypeSelection model,
    CancellationToken cancellationToken);

  /// <summary>
  /// Re-sends verification code to the user for a sign up journey.
  /// </summary>
  /// <param name="email">Email address that the user will use to login</param>
  /// <param name="securityPhrase">Security phrase that the user will use to login</param>     
  /// <param name="cancellationToken">Cancellation token which will cancel the request.</param>
  Task<VerificationCodeSendResult> SendVerificationCode(string email, string securityPhrase,
    CancellationToken cancellationToken);

  /// <summary>
  /// Verify User details
  /// </summary>
  /// <param name="inviteId">Invitation Id</param>
  /// <param name="verificationCode">Verification code issued</param>
  /// <param name="cancellationToken">Cancellation token which will cancel the request.</param>
  Task<Result<VerifyCodeResponse>> VerifyUserAsync(Guid inviteId, string verificationCode,
    CancellationToken cancellationToken);

/// <summary>
/// Create account, using non (external) identity provider email registration.
/// </summary>
/// <param name="inviteId">Invitation Id</param>
/// <param name="verificationCode">Verification code issued</param>
/// <param name="password">Password in plain text</param>
/// <param name="passwordConfirm">Password confirm in plain text</param>
/// <param name="passcode">To encrypt private fields</param>
/// <param name="cancellationToken">Cancellation token which will cancel the request.</param>
  Task<Result<CreateAccountResponse>> CreateAccountAsync(Guid inviteId, string verificationCode, string password,
    string passwordConfirm, CancellationToken cancellationToken, string? passcode = null);

  /// <summary>
  /// Create account, using an external identity providers refresh token.
  /// </summary>
  /// <param name="refreshToken">Refresh token from external identity provider</param>
  /// <param name="cancellationToken">Cancellation token which will cancel the request.</param>
  /// <param name="passcode">To encrypt private fields</param>
  Task<Result<CreateExternalIdentityProviderAccountResponse>> CreateAccountAsync(string refreshToken,
    CancellationToken cancellationToken, string? passcode = null);
}
