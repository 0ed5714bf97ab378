using Priderel.PatientPortal.ServiceModels.Questionnaire;
using static Priderel.PatientPortal.ServiceModels.Questionnaire.QuestionnaireHelpers;

namespace BadgerNotes.Services.Interfaces;

/// <summary>
/// Contract for listing, loading and saving questionnaires for one patient. Both reads may return
/// null, so callers must treat a missing questionnaire as a normal result. Saving reports success
/// as a bool and, unlike the reads, takes no cancellation token, so it cannot be cancelled by the
/// caller.
/// </summary>
public interface IQuestionnaireService
{
  /// <summary>
  /// Returns all available questionnaires for the patient specified via their entity id.
  /// </summary>
  /// <param name="entityId">The EntityId of the person you wish to retrieve data for.</param>
  /// <param name="cancellationToken">Cancellation token which will cancel the request.</param>
  Task<AvailableQuestionnaires?> CheckAvailableQuestionnairesAsync(Guid entityId, CancellationToken cancellationToken);

/// <summary>
/// Returns all the details required relating to a specific questionnaire model.
/// </summary>
/// <param name="entityId">The EntityId of the person you wish to retrieve data for.</param>
/// <param name="type">The type of the questionnaire you wish to retrieve data for.</param>
/// <param name="cancellationToken">Cancellation token which will cancel the request.</param>
  Task<QuestionnaireResponseModel?> GetQuestionnaireDetailsAsync(Guid entityId,
    QuestionnaireType type, CancellationToken cancellationToken);

/// <summary>
/// Update the Antenatal Care Questionnaire for the given entity.
/// </summary>
  Task<bool> UpdateQuestionnaireAntenatalCareDetailsAsync(Guid entityId, QuestionnaireResponseModel responseModel);
}
