/*
 * Wraps the health-recording endpoints of a remote API. Each public method first checks the
 * injected connectivity service, and without internet access it returns a fixed offline value
 * instead of making a request. When online, it builds a URL from the entity id (and, for single
 * recordings, a URL-safe date string) and posts through the shared HTTP service, sending an empty
 * dictionary for reads and the model for writes. A response that is both successful and carries a
 * value is returned as is; any other response throws an Exception carrying the response message.
 * Callers therefore see two failure shapes: an offline return value and a thrown exception.
 */
using BadgerNotes.Models.Http;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using Priderel.PatientPortal.ServiceModels.Core;
using Priderel.PatientPortal.ServiceModels.HealthRecording;
using Priderel.PatientPortal.ServiceModels.PregnancyPlanner;
using Microsoft.Maui.Networking;

namespace BadgerNotes.Services
{
    public class HealthRecordingService : IHealthRecordingService
    {
        /// <summary>
        /// Shared HTTP wrapper; every request in this class goes through its Post method, reads
        /// included.
        /// </summary>
        private readonly IHttpService _httpService;
        /// <summary>
        /// Checked before each request, and only NetworkAccess.Internet lets a call proceed, so
        /// Local, ConstrainedInternet, None and Unknown all count as offline.
        /// </summary>
        private readonly IConnectivity _connectivity;

        public HealthRecordingService(IHttpService httpService, IConnectivity connectivity)
        {
            _httpService = httpService;
            _connectivity = connectivity;
        }

        public async Task<BloodPressureUrinalysisRecording> GetBloodPressureUrinalysisRecordingAsync(Guid pregnancyEntityId, string appointmentDatetimeUtcUrlSafe, CancellationToken cancellationToken)
        {
            // Offline yields null rather than an exception, so a null here means no request was
            // sent, not that the server lacked a recording.
            if (_connectivity.NetworkAccess != NetworkAccess.Internet)
                return null;

            var url = $"api/HealthRecordingApi/GetBloodPressureUrinalysisRecording/{pregnancyEntityId}/{appointmentDatetimeUtcUrlSafe}";

            // Reads are sent as POSTs with an empty dictionary body, and ConfigureAwait(false)
            // means the rest of the method may resume off the caller's thread.
            var httpResponse = await _httpService.Post<BloodPressureUrinalysisRecording>(url, new Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);

            // Both flags must hold, so a successful response with no value still falls through to
            // the throw.
            if (httpResponse.Success && httpResponse.HasValue)
                return httpResponse.Value;

            throw new Exception(httpResponse.Message);
        }

        public async Task<bool> SetBloodPressureUrinalysisRecordingAsync(Guid entityId, BloodPressureUrinalysisRecording model, CancellationToken cancellationToken)
        {
            // Offline reports false, which callers cannot tell apart from the server answering
            // false for the save.
            if (_connectivity.NetworkAccess != NetworkAccess.Internet)
                return false;

            var url = $"api/HealthRecordingApi/SetBloodPressureUrinalysisRecording/{entityId}";

            // Writes post the model itself as the request body.
            var result = await _httpService.Post<bool>(url, model, cancellationToken).ConfigureAwait(false);

            if (result.Success && result.HasValue)
                return result.Value;

            throw new Exception(result.Message);
        }

        public async Task<HypertensiveBloodPressureRecordingListContainer> GetHypertensiveRecordingListAsync(Guid entityId, CancellationToken cancellationToken)
        {
            if (_connectivity.NetworkAccess != NetworkAccess.Internet)
                return null;

            var url = $"api/HealthRecordingApi/GetHypertensiveRecordingList/{entityId}";

            var result = await _httpService.Post<HypertensiveBloodPressureRecordingListContainer>(url, new Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);

            if (result.Success && result.HasValue)
                return result.Value;

            throw new Exception(result.Message);
        }

        public async Task<HypertensiveBloodPressureRecording> GetHypertensiveRecordingAsync(Guid entityId, string noteDateTimeUtcUrlSafe, CancellationToken cancellationToken)
        {
            if (_connectivity.NetworkAccess != NetworkAccess.Internet)
                return null;

            // The date string is inserted unchanged, so it must already be safe to use as a URL
            // path segment.
            var url = $"api/HealthRecordingApi/GetHypertensiveRecording/{entityId}/{noteDateTimeUtcUrlSafe}";

            var result = await _httpService.Post<HypertensiveBloodPressureRecording>(url, new Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);

            if (result.Success && result.HasValue)
                return result.Value;

            throw new Exception(result.Message);
        }

        public async Task<GenericSaveResponse> SetHypertensiveRecordingAsync(Guid entityId, HypertensiveBloodPressureRecording model, CancellationToken cancellationToken)
        {
            // Offline here returns a GenericSaveResponse built with false, null and Severity.Info
            // rather than null, so callers always get an object back to inspect.
            if (_connectivity.NetworkAccess != NetworkAccess.Internet)
                return new GenericSaveResponse(false, null, Severity.Info);

            var url = $"api/HealthRecordingApi/SetHypertensiveRecording/{entityId}";

            var result = await _httpService.Post<GenericSaveResponse>(url, model, cancellationToken).ConfigureAwait(false);

            if (result.Success && result.HasValue)
                return result.Value;

            throw new Exception(result.Message);
        }

        public async Task<PulseOximetryRecordingListContainer> GetPulseOximetryRecordingListAsync(Guid entityId, CancellationToken cancellationToken)
        {
            if (_connectivity.NetworkAccess != NetworkAccess.Internet)
                return null;

            var url = $"api/HealthRecordingApi/GetPulseOximetryRecordingList/{entityId}";

            var result = await _httpService.Post<PulseOximetryRecordingListContainer>(url, new Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);

            if (result.Success && result.HasValue)
                return result.Value;

            throw new Exception(result.Message);
        }

        public async Task<PulseOximetryRecording> GetPulseOximetryRecordingAsync(Guid entityId, string noteDateTimeUtcUrlSafe, CancellationToken cancellationToken)
        {
            if (_connectivity.NetworkAccess != NetworkAccess.Internet)
                return null;

            var url = $"api/HealthRecordingApi/GetPulseOximetryRecording/{entityId}/{noteDateTimeUtcUrlSafe}";

            var result = await _httpService.Post<PulseOximetryRecording>(url, new Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);

            if (result.Success && result.HasValue)
                return result.Value;

            throw new Exception(result.Message);
        }

        public async Task<GenericSaveResponse> SetPulseOximetryRecordingAsync(Guid entityId, PulseOximetryRecording model, CancellationToken cancellationToken)
        {
            // Offline returns null for this save, whereas the hypertensive save returns a
            // GenericSaveResponse object, so callers of this method must check for null before
            // reading the result.
            if (_connectivity.NetworkAccess != NetworkAccess.Internet)
                return null;

            var url = $"api/HealthRecordingApi/SetPulseOximetryRecording/{entityId}";

            var result = await _httpService.Post<GenericSaveResponse>(url, model, cancellationToken).ConfigureAwait(false);

            if (result.Success && result.HasValue)
                return result.Value;

            throw new Exception(result.Message);
        }
    }
}
