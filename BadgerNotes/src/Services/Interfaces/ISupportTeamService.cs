using Priderel.PatientPortal.ServiceModels.ClinicalUserInformation;

namespace BadgerNotes.Services.Interfaces;

/// <summary>
/// Contract for the user's care team details. Passing refreshFromServer true forces a server fetch;
/// the result may be null, so callers must handle having no team details.
/// </summary>
public interface ISupportTeamService
{
  /// <summary>
  /// Gets a model containing the details of the user's support team.
  /// </summary>
  /// <param name="entityId">The EntityId of the person you wish to retrieve data for.</param>
  /// <param name="refreshFromServer">if set to <c>true</c> will force a refresh from server</param>
  /// <param name="cancellationToken">Cancellation token which will cancel the request.</param>
  Task<UserSupportTeam?> GetSupportTeamAsync(Guid entityId, bool refreshFromServer, CancellationToken cancellationToken);
}
