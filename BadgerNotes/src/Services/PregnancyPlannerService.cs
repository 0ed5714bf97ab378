/*
 * Fetches pregnancy planner overviews and diary entries by entity and entry number, caches them
 * locally and serves them from that cache. The online getters store a successful, uncancelled
 * response and then read the same record back, so their result is always the stored copy.
 * Overviews are kept as JSON text and turned back into OverviewModel on read. The
 * recommended-reading list is gathered from every stored overview of an entity. Saving a diary
 * entry writes locally before posting to the server.
 */
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using Priderel.PatientPortal.ServiceModels.PregnancyPlanner;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace BadgerNotes.Services
{
    public class PregnancyPlannerService : IPregnancyPlannerService
    {
        private readonly IHttpService _httpService;
        private readonly IPregnancyPlannerRepository _pregnancyPlannerRepository;
        private readonly IConnectivity _connectivity;

        public PregnancyPlannerService(IHttpService httpService, 
            IPregnancyPlannerRepository pregnancyPlannerRepository, 
            IConnectivity connectivity)
        {
            _httpService = httpService;
            _pregnancyPlannerRepository = pregnancyPlannerRepository;
            _connectivity = connectivity;
        }

        public async Task<OverviewModel> GetSingleOverviewAsync(Guid entityId, int entryNumberKey, CancellationToken cancellationToken)
        {
            if (_connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                var response = await _httpService.Post<OverviewModel>($"api/PregPlannerApi/GetOverview/{entityId}/{entryNumberKey}", new Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);
                // Only Success is checked, not HasValue. The upsert is skipped once the token is
                // cancelled, even though the response has already arrived.
                if (response.Success && !cancellationToken.IsCancellationRequested)
                {
                    await _pregnancyPlannerRepository.UpsertOverviewModelAsync(entryNumberKey, entityId, response.Value);
                }
            }

            // The return comes from the local store even right after a fetch, so online and
            // offline callers get data from the same source.
            return await GetOverviewModelOffline(entityId, entryNumberKey);
        }

        public async Task<OverviewModel> GetOverviewModelOffline(Guid entityId, int entryNumberKey)
        {
            IPregnancyPlannerOverview modelData = await _pregnancyPlannerRepository.GetOverviewModelAsync(entryNumberKey, entityId).ConfigureAwait(false);

            // A missing row or empty JSON gives null rather than an empty model.
            if (modelData is not null && !string.IsNullOrEmpty(modelData.OverviewJson))
            {
                return JsonConvert.DeserializeObject<OverviewModel>(modelData.OverviewJson);
            }

            return null;
        }

        public async Task<DiaryEntryModel> GetDiaryEntryModelAsync(Guid pregnancyEntityId, int entryNumberKey, CancellationToken cancellationToken)
        {
            if (_connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                var response = await _httpService.Post<DiaryEntryModel>($"api/PregPlannerApi/GetDiaryEntry/{pregnancyEntityId}/{entryNumberKey}", new Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);
                if (response.Success && !cancellationToken.IsCancellationRequested)
                {
                    // Only the DiaryEntry part of the response is stored; the value returned is
                    // what the repository reads back for the same key.
                    await _pregnancyPlannerRepository.UpsertDiaryEntryAsync(pregnancyEntityId, entryNumberKey, response.Value.DiaryEntry);
                }
            }

            return await _pregnancyPlannerRepository.GetOfflineDiaryEntryAsync(pregnancyEntityId, entryNumberKey);
        }

        public List<Guid> GetRecommendedReadingKnibbletIds(Guid entityId)
        {
            List<Guid> recommendedKnibbleIds = new List<Guid>();

            var overviewModels = GetOfflineOverviewData(entityId);
            foreach (var overviewModel in overviewModels)
            {
                if (overviewModel.RecommendedLeaflets is not null && overviewModel.RecommendedLeaflets.Count > 0)
                {
                    foreach (var recommendedLeaflet in overviewModel.RecommendedLeaflets)
                    {
                        recommendedKnibbleIds.Add(recommendedLeaflet);
                    }
                }
            }

            // Distinct removes ids repeated across overviews and keeps them in first-seen order.
            // Example: overviews with leaflets [A, B] and [B, C] give [A, B, C]; overviews whose
            // list is null or empty add nothing.
            return recommendedKnibbleIds.Distinct().ToList();
        }

        public List<OverviewModel> GetOfflineOverviewData(Guid entityId)
        {
            // Synchronous repository call; each stored row's JSON is deserialized in order, giving
            // one model per row.
            List<IPregnancyPlannerOverview> offlineModel = _pregnancyPlannerRepository.GetOverviewModelJSON(entityId);

            List<OverviewModel> modelList = new List<OverviewModel>();
            foreach (var model in offlineModel)
            {
                modelList.Add(JsonConvert.DeserializeObject<OverviewModel>(model.OverviewJson));
            }

            return modelList;
        }

        public async Task<bool> UpsertDiaryEntryAsync(DiaryEntryModel updatedDiaryEntryModel, CancellationToken cancellationToken)
        {
            // The local copy is written before the post and is kept even if the post fails or is
            // cancelled. No connectivity check is made here, and the return value reports only the
            // server call.
            await _pregnancyPlannerRepository.UpsertDiaryEntryAsync(updatedDiaryEntryModel.EntityId, updatedDiaryEntryModel.EntryNumberKey, updatedDiaryEntryModel.DiaryEntry).ConfigureAwait(false);

            var result = await _httpService.Post<bool>($"api/PregPlannerApi/SetDiaryEntry/{updatedDiaryEntryModel.EntityId}", updatedDiaryEntryModel, cancellationToken).ConfigureAwait(false);

            return result.Success;
        }
    }
}
