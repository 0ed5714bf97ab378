/*
 * Fetches care-location and mother preferences from the server into a local repository and answers
 * every read from that repository. Both getters depend on connectivity and on a five-minute window
 * under one shared "PreferencesService" key. So a successful refresh of either kind also holds
 * back an unforced refresh of the other. The window is stamped only after a successful,
 * uncancelled response has been stored, so a failure leaves the next call free to retry.
 */
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Services.Core.Interfaces;
using Priderel.PatientPortal.ServiceModels.Preferences.MaternityNotes;
using Microsoft.Maui.Networking;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using BadgerNotes.Services.Interfaces;
using Priderel.PatientPortal.ServiceModels.CareLocationLocalPreferences;

namespace BadgerNotes.Services
{
    public class PreferencesService : IPreferencesService
    {
        private readonly IPreferencesRepository _preferencesRepository;
        private readonly IHttpService _httpService;
        private readonly IConnectivity _connectivity;
        private readonly IAppInstanceService _appInstanceService;

        public PreferencesService(IPreferencesRepository preferencesRepository, IHttpService httpService, IConnectivity connectivity, IAppInstanceService appInstanceService)
        {
            _preferencesRepository = preferencesRepository;
            _httpService = httpService;
            _connectivity = connectivity;
            _appInstanceService = appInstanceService;
        }

        public async Task<PreferencesContainer> GetNeonatalPreferencesAsync(Guid entityId, CancellationToken cancellationToken, bool forceRefresh = false)
        {
            if (_connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                if (forceRefresh || _appInstanceService.MinutesSinceLastRefresh("PreferencesService") > 5)
                {
                    var response = await _httpService.Post<PreferencesResponseModel>($"api/PreferencesApi/GetNeonatalPreferences/{entityId}", new Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);

                    // Checking the token after the await keeps a cancelled caller's response from
                    // being written locally. Value must be non-null because its Container is read
                    // next.
                    if (!cancellationToken.IsCancellationRequested && response.Success && response.Value != null)
                    {
                        // The neonatal path stores only care-location preferences; the stored
                        // mother preferences keep their previous values.
                        await _preferencesRepository.UpsertCareLocationPreferencesAsync(response.Value.Container.CareLocationPreferences, entityId).ConfigureAwait(false);
                        _appInstanceService.LastRefreshedUtc["PreferencesService"] = DateTime.UtcNow;
                    }
                }
            }

            // The result comes from the repository on every path, whether offline, not due, failed
            // or cancelled.
            return await _preferencesRepository.GetOfflinePreferencesAsync(entityId).ConfigureAwait(false);
        }

        public async Task<PreferencesContainer> GetMaternityPreferencesAsync(Guid entityId, CancellationToken cancellationToken, bool forceRefresh = false)
        {
            if (_connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                if (forceRefresh || _appInstanceService.MinutesSinceLastRefresh("PreferencesService") > 5)
                {
                    var response = await _httpService.Post<PreferencesResponseModel>($"api/PreferencesApi/GetMaternityPreferences/{entityId}", new Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);

                    if (!cancellationToken.IsCancellationRequested && response.Success && response.Value != null)
                    {
                        await _preferencesRepository.UpsertCareLocationPreferencesAsync(response.Value.Container.CareLocationPreferences, entityId).ConfigureAwait(false);
                        // Care-location preferences are written before mother preferences, and the
                        // timestamp only after both; if either upsert throws, the window stays
                        // open for the next call.
                        await _preferencesRepository.UpsertMotherPreferencesAsync(response.Value.Container.MotherPreferences, entityId).ConfigureAwait(false);
                        _appInstanceService.LastRefreshedUtc["PreferencesService"] = DateTime.UtcNow;
                    }
                }
            }

            return await _preferencesRepository.GetOfflinePreferencesAsync(entityId).ConfigureAwait(false);
        }

        /// <summary>
        /// Reads only the local care-location preferences and never contacts the server.
        /// </summary>
        public async Task<CareLocationLocalPreferencesModel> GetOfflineCareLocationPreferencesAsync(Guid entityId)
        {
            return await _preferencesRepository.GetCareLocationPreferencesAsync(entityId).ConfigureAwait(false);
        }

    }
}
