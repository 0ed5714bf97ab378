/*
 * Returns a user's support team from the local repository and can refresh that cache from the
 * server first. A refresh posts to the SupportTeamApi with the entity id in the URL. It upserts a
 * returned team, or deletes the cached entry when the server succeeds without one. It then records
 * the refresh time in the app instance's LastRefreshedUtc map under this class's name.
 */
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Models.Http;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;

using Priderel.PatientPortal.ServiceModels.ClinicalUserInformation;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BadgerNotes.Helpers;

namespace BadgerNotes.Services

{
    public class SupportTeamService : ISupportTeamService
    {
        private readonly IHttpService _httpService;
        private readonly ISupportTeamRepository _supportTeamRepository;
        private readonly ILogService _logService;
        private readonly IAppInstanceService _appInstanceService;
        public SupportTeamService(
            IHttpService httpService,
            ISupportTeamRepository supportTeamRepository,
            ILogService logService,
            IAppInstanceService appInstanceService)
        {
            _httpService = httpService;
            _supportTeamRepository = supportTeamRepository;
            _logService = logService;
            _appInstanceService = appInstanceService;
        }

        /// <summary>
        /// With refreshFromServer false no request is made and only the cached copy, if any, is
        /// returned.
        /// </summary>
        public async Task<UserSupportTeam> GetSupportTeamAsync(Guid entityId, bool refreshFromServer, CancellationToken cancellationToken)
        {
            if (refreshFromServer)
            {
                try
                {
                    // The id travels in the URL, so the body is an empty dictionary.
                    var result = await _httpService.Post<UserSupportTeam>($"api/SupportTeamApi/GetSupportTeam/{entityId}", new Dictionary<string, string>(), cancellationToken, false).ConfigureAwait(false);

                    // A failed Result with Success false enters neither branch, so the cached team
                    // is kept as it was.
                    if (result.Success && result.Value != null)
                    {
                        await _supportTeamRepository.UpsertOfflineUserSupportTeamAsync(entityId, result.Value).ConfigureAwait(false);
                    }
                    else if (result.Success) // remove the value from the local cache as it is no longer present on the server
                    {
                        await _supportTeamRepository.DeleteAsync(entityId).ConfigureAwait(false);
                    }

                    // Set after any request that did not throw, including one whose Result
                    // reported failure.
                    _appInstanceService.LastRefreshedUtc[nameof(SupportTeamService)] = DateTime.UtcNow;
                }
                catch (Exception e)
                {
                    // Every exception, cancellation included, is logged and swallowed. The method
                    // then falls through to the cache, and the refresh timestamp stays unchanged.
                    await _logService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(), e).ConfigureAwait(false);
                }
            }

            // Always reads back from the repository, so even a freshly fetched team is returned in
            // its stored form.
            return await _supportTeamRepository.GetUserSupportTeamAsync(entityId).ConfigureAwait(false);
        }

    }
}
