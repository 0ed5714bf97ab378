/*
 * Wraps the questionnaire server endpoints: checking which questionnaires are available, fetching
 * one by type and saving answers. Each call goes straight to the server with no local copy, and
 * the getters return null when the call fails.
 */
using BadgerNotes.Services.Core.Interfaces;
using Priderel.PatientPortal.ServiceModels.Questionnaire;
using System;
using System.Threading;
using System.Threading.Tasks;
using BadgerNotes.Services.Interfaces;
using QuestionnaireType = Priderel.PatientPortal.ServiceModels.Questionnaire.QuestionnaireHelpers.QuestionnaireType;

namespace BadgerNotes.Services
{
    public class QuestionnaireService : IQuestionnaireService
    {
        private readonly IHttpService _httpService;

        public QuestionnaireService(IHttpService httpService)
        {
            _httpService = httpService;
        }

        public async Task<AvailableQuestionnaires> CheckAvailableQuestionnairesAsync(Guid entityId, CancellationToken cancellationToken)
        {
            var url = $"api/QuestionnaireApi/CheckAvailableQuestionnaires/{entityId}";
            var response = await _httpService.Post<AvailableQuestionnaires>(url, new System.Collections.Generic.Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);
            return response.Success ? response.Value : null;
        }

        public async Task<QuestionnaireResponseModel> GetQuestionnaireDetailsAsync(Guid entityId, QuestionnaireType type, CancellationToken cancellationToken)
        {
            // The type is written into the path through the enum's ToString.
            var url = $"api/QuestionnaireApi/GetQuestionnaireDetails/{entityId}/{type}";
            var response = await _httpService.Post<QuestionnaireResponseModel>(url, new System.Collections.Generic.Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);
            // Only Success decides the outcome, so a successful response with no value also yields
            // null.
            return response.Success ? response.Value : null;
        }

        public async Task<bool> UpdateQuestionnaireAntenatalCareDetailsAsync(Guid entityId, QuestionnaireResponseModel responseModel)
        {
            var url = $"api/QuestionnaireApi/SetQuestionnaireDetails/{entityId}";
            // Only Container is posted, with CancellationToken.None so the caller cannot cancel
            // the save; the result is the call's success flag, not the server's bool value.
            var response = await _httpService.Post<bool>(url, responseModel.Container, CancellationToken.None).ConfigureAwait(false);
            return response.Success;
        }
    }
}
