/*
 * Sends a request to show or hide one care record and hands back the server's verdict. It only
 * calls the server when the device reports internet access. A failed or empty response is raised
 * as an exception carrying the server message, while being offline returns a fixed result without
 * any request.
 */
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Models.Http;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using Priderel.PatientPortal.ServiceModels.CareRecord.ManageCareRecords;
using Microsoft.Maui.Networking;

namespace BadgerNotes.Services.Core;

/// <inheritdoc />
public class ManageCareRecordsService : IManageCareRecordsService
{
    private readonly IHttpService _httpService;
    private readonly IConnectivity _connectivity;

    public ManageCareRecordsService(
        IHttpService httpService,
        IConnectivity connectivity)
    {
        _httpService = httpService;
        _connectivity = connectivity;
    }

    /// <inheritdoc />
    public async Task<ManageCareRecordsResult> UpdateCareRecordsVisibilityAsync(Guid entityId, bool intendedIsHiddenValue, CancellationToken cancellationToken)
    {
        if (_connectivity.NetworkAccess == NetworkAccess.Internet)
        {
            var apiResult = await _httpService.Post<ManageCareRecordsResult>($"api/ManageCareRecordsApi/UpdateVisibility/{entityId}", intendedIsHiddenValue, cancellationToken).ConfigureAwait(false);

            // Both flags must be set: a successful call with no value still falls through to the
            // exception below.
            if (apiResult is { Success: true, HasValue: true })
            {
                return apiResult.Value;
            }

            throw new Exception(apiResult.Message);
        }
        else
        {
            // Offline is reported as a normal result rather than an exception, so callers tell it
            // apart from a server failure by the returned value.
            return ManageCareRecordsResult.InvalidShowRequest;
        }
    }
}
