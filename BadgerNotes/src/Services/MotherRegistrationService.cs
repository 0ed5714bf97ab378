/*
 * Provides the mother's booking status and her registration details from the server.
 * GetMotherBookedDetailsAsync fetches the booked flag only when online and when a refresh is
 * forced or the five-minute window under "MotherRegistrationService" has passed. It upserts that
 * flag for the entity and always answers from the repository. The methods that get and set
 * registration details call the server directly, with no local copy and no connectivity check.
 */
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Helpers;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using Priderel.PatientPortal.ServiceModels;
using Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup;
using Priderel.PatientPortal.ServiceModels.RecordDetails;
using Microsoft.Maui.Networking;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace BadgerNotes.Services
{
    public class MotherRegistrationService : IMotherRegistrationService
    {
        private readonly IHttpService _httpService;
        private readonly IMotherRegistrationRepository _motherRegistrationRepository;
        private readonly IAppInstanceService _appInstanceService;
        private readonly IConnectivity _connectivity;
        private readonly ILogService _logService;

        public MotherRegistrationService(IHttpService httpService,
            IMotherRegistrationRepository motherRegistrationRepository,
            IAppInstanceService appInstanceService,
            IConnectivity connectivity,
            ILogService logService)
        {
            _httpService = httpService;
            _motherRegistrationRepository = motherRegistrationRepository;
            _appInstanceService = appInstanceService;
            _connectivity = connectivity;
            _logService = logService;
        }

        public async Task<IMotherRegistration> GetMotherBookedDetailsAsync(Guid entityId, CancellationToken cancellationToken, bool forceRefresh = false)
        {
            if (_connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                if (forceRefresh || _appInstanceService.MinutesSinceLastRefresh("MotherRegistrationService") > 5)
                {
                    // The window restarts before the request, so a failed request still holds back
                    // unforced retries until it expires.
                    _appInstanceService.LastRefreshedUtc["MotherRegistrationService"] = DateTime.UtcNow;

                    var response = await _httpService.Post<BookedDetails>($"api/MothersRegistrationApi/GetMaternityRecordBookedDetails/{entityId}", new Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);
                    // In this branch response may be null, and its Message, if any, is then
                    // read for logging.
                    if (response != null && response.Success && response.HasValue)
                    {
                        // Only the RecordHasBeenBooked flag is kept from the response; the rest of
                        // BookedDetails is not stored.
                        await _motherRegistrationRepository.UpsertMotherBookedDetailsAsync(response.Value.RecordHasBeenBooked, entityId).ConfigureAwait(false);
                    }
                    else
                    {
                        await _logService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod($"{nameof(GetMotherBookedDetailsAsync)}"), new Exception(response?.Message), false).ConfigureAwait(false);
                    }
                }
            }

            // Returned on every path, so when offline or after a failed request the caller gets
            // whatever was last stored for this entity.
            return await _motherRegistrationRepository.GetMotherBookedDetailsAsync(entityId).ConfigureAwait(false);
        }

        public async Task<MotherRegistrationDetailsResponseModel> GetMotherRegistrationDetailsAsync(Guid entityId, CancellationToken cancellationToken)
        {
            var url = $"api/MothersRegistrationApi/GetMotherRegistrationDetails/{entityId}";
            var response = await _httpService.Post<MotherRegistrationDetailsResponseModel>(url, new Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);
            // Only Success decides the outcome, so a successful call with no value returns null,
            // the same as a failure.
            return response.Success ? response.Value : null;
        }

        public async Task<bool> UpdateMotherRegistrationDetailsAsync(Guid entityId, MotherRegistrationDetailsResponseModel responseModel)
        {
            var url = $"api/MothersRegistrationApi/SetMotherRegistrationDetails/{entityId}";
            // Only Container is posted, not the whole response model, and CancellationToken.None
            // means the caller cannot cancel the save. The result is the call's success flag; the
            // server's bool value is not read.
            var response = await _httpService.Post<bool>(url, responseModel.Container, CancellationToken.None).ConfigureAwait(false);
            return response.Success;
        }
    }
}
