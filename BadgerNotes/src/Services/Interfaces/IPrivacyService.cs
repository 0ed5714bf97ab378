using Priderel.PatientPortal.ServiceModels.GenericContent;

namespace BadgerNotes.Services.Interfaces;

/// <summary>
/// Contract for fetching the privacy notice and recording whether it was accepted. AcceptPolicy
/// takes a flag, so the same call can record a refusal as well as an acceptance; IsPolicyAccepted
/// reads that recorded state back.
/// </summary>
public interface IPrivacyService
{
  /// <summary>
  /// Retrieves the privacy notice from the server
  /// </summary>  
  Task<ContentSections> GetPrivacyNotice(CancellationToken cancellationToken);

  /// <summary>
  /// Records the confirmation that the client has accepted the PrideRel and Patient privacy policies
  /// </summary>
  /// <param name="accepted">true = accepted policy</param>        
  Task AcceptPolicy(bool accepted);

  /// <summary>
  /// Checks if the client has accepted the privacy policy.
  /// </summary>
  Task<bool> IsPolicyAccepted();
}
