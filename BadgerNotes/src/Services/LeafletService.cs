/*
 * Provides leaflet data: knibblet groups for a maternity or neonatal record, cached locally and
 * refreshed from the server at most every five minutes, plus leaflet library items and languages
 * fetched on demand without caching. Knibblet group refreshes run only with internet access. They
 * go through ManageKnibbletGroupStorage, which updates the repository and the refresh time kept
 * per record type in the app instance service. The list and language calls log any exception and
 * return an empty collection when they fail.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Helpers;
using BadgerNotes.Models;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Models.Http;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using Priderel.PatientPortal.ServiceModels.Leaflets;
using Microsoft.Maui.Networking;
using Exception = System.Exception;

namespace BadgerNotes.Services;

public class LeafletService : ILeafletService
{
    private readonly IHttpService _httpService;
    private readonly ILeafletRepository _leafletRepository;
    private readonly ILogService _logService;
    private readonly IAppInstanceService _appInstanceService;

    public LeafletService(IHttpService httpService, ILeafletRepository leafletRepository, ILogService logService, IAppInstanceService appInstanceService)
    {
        _httpService = httpService;
        _leafletRepository = leafletRepository;
        _logService = logService;
        _appInstanceService = appInstanceService;
    }

    public async Task<List<OfflineKnibbletGroup>> GetKnibbletGroupsAsync(Guid entityId, NetworkAccess networkAccess, CancellationToken cancellationToken, CareRecordType careRecordType)
    {
        bool isMaternity = careRecordType == CareRecordType.MaternityNotes;
        var lastRefreshKey = isMaternity
            ? "LeafletsService_MaternityKnibbletGroups"
            : "LeafletsService_NeonatalKnibbletGroups";

        // Maternity and neonatal use separate refresh keys, so refreshing one does not delay the
        // other, and the refresh needs strictly more than 5 minutes since the last one.
        if (networkAccess == NetworkAccess.Internet && _appInstanceService.MinutesSinceLastRefresh(lastRefreshKey) > 5)
        {
            try
            {
                var url = "api/LeafletsApi/{0}/" + entityId.ToString();
                // The action name fills the {0} slot. The id is appended before formatting, but a
                // Guid's default text has no braces, so it cannot disturb the format string.
                url = isMaternity ? string.Format(url, "GetMaternityKnibbletGroups") : string.Format(url, "GetNeonatalKnibbletGroupsV2");
                var response = await _httpService.Post<List<KnibbletGroupModel>>(url, new Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);
                
                // If the request throws, this step is skipped and the refresh time is not updated,
                // so the next call tries again.
                await ManageKnibbletGroupStorage(entityId, response, lastRefreshKey);
            }
            catch (Exception ex)
            {
                await _logService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(), ex).ConfigureAwait(false);
            }
        }
        
        // Always answered from the repository, so offline calls and recently refreshed calls
        // return the stored groups.
        return await _leafletRepository.GetOfflineKnibbletGroupAsync(entityId).ConfigureAwait(false);
    }

    private async Task ManageKnibbletGroupStorage(Guid entityId, Result<List<KnibbletGroupModel>> response, string lastRefreshedKey)
    {
        if (response.Success && response.Value != null)
        {
            await _leafletRepository.UpsertOfflineKnibbletGroupsAsync(entityId, response.Value).ConfigureAwait(false);
        }
        else
        {
            // A failed response, or one with no value, removes the stored groups for this entity,
            // so the following read does not return the older groups.
            await _leafletRepository.DeleteAsync(entityId).ConfigureAwait(false);
        }

        // The time is set after either branch, so a failed fetch also waits five minutes before
        // the next attempt.
        _appInstanceService.LastRefreshedUtc[lastRefreshedKey] = DateTime.UtcNow;
    }
    
    public async Task<List<LeafletItem>> GetLeafletItemsAsync(Guid libraryId, Guid entityId, string language, string searchText, CancellationToken cancellationToken)
    {
        try
        {
            var url = $"api/LeafletsApi/GetLeafletLibraryItems/{libraryId}/{entityId}?lang={language}";
            
            if (!string.IsNullOrWhiteSpace(searchText))
            {
               // Search text is added only when it has non-whitespace content, and it is escaped,
               // so "back pain" is sent as back%20pain.
               url = $"{url}&searchText={Uri.EscapeDataString(searchText)}";
            }
            
            var result = await _httpService.Get<List<LeafletItem>>(url, cancellationToken).ConfigureAwait(false);
            if (result.Success)
                return result.Value;
        }
        catch (Exception ex)
        {
            await _logService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(), ex).ConfigureAwait(false);
        }

        return [];
    }
    
    public async Task<IEnumerable<string>> GetLeafletLibraryLanguagesAsync(Guid libraryId, Guid entityId, CancellationToken cancellationToken)
    {
        try
        {
            var url = $"api/LeafletsApi/GetLeafletLibraryLanguages/{libraryId}/{entityId}";
            var result = await _httpService.Get<IEnumerable<string>>(url, cancellationToken).ConfigureAwait(false);
            if (result.Success)
                return result.Value;
        }
        catch (Exception ex)
        {
            await _logService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(), ex).ConfigureAwait(false);
        }

        return [];
    }
}
