/*
 * Keeps timelines and their entry images in the local timeline repository in step with the API.
 * Image reads check the repository first. A fresh copy is downloaded only when the device is
 * online and the local image is missing or older than the given save time, and the result is
 * always read back from the repository. Timeline downloads retry a fixed number of times and
 * upsert the first good result. Image deletes and updates go to the API, and a confirmed delete
 * also removes every locally stored version.
 */
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Models.Http;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using Priderel.PatientPortal.ServiceModels.Diary;
using Priderel.PatientPortal.ServiceModels.Image;
using Priderel.PatientPortal.ServiceModels.Timeline;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace BadgerNotes.Services
{
    public class TimelineService : ITimelineService
    {
        private readonly IHttpService _httpService;
        private readonly ITimelineRepository _timelineRepository;
        private readonly IConnectivity _connectivity;

        public TimelineService(IHttpService httpService, ITimelineRepository timelineRepository, IConnectivity connectivity)
        {
            _httpService = httpService;
            _timelineRepository = timelineRepository;
            _connectivity = connectivity;
        }

        public async Task<IEntryImage> DownloadTimelineImageAsync(Guid entityId, Guid linkedEntityId, int entryNumberKey, TimelineType timelineType, DateTime? imageSavedOnUtc, bool requestFullSize, CancellationToken cancellationToken)
        {
            NoteImageType imgType;
            // Full size is used when requested. Otherwise phones get the Watermarked version and
            // other idioms get a Thumbnail. Each type is cached separately.
            if (requestFullSize)
                imgType = NoteImageType.FullSize;
            else if (DeviceInfo.Idiom == DeviceIdiom.Phone)
                imgType = NoteImageType.Watermarked;
            else
                imgType = NoteImageType.Thumbnail;

            var currentImage = await GetOfflineImageAsync(entityId, linkedEntityId, entryNumberKey, timelineType, imgType);

            // Downloads when there is internet and nothing is cached, no server save time was
            // given, or the given save time is newer than the cached one. Without internet the
            // cached image, or null, is returned as is.
            if (_connectivity.NetworkAccess == NetworkAccess.Internet && (currentImage == null || imageSavedOnUtc == null || imageSavedOnUtc > currentImage.ImageSavedOnUtc))
                await DownloadImageAsync(entityId, linkedEntityId, entryNumberKey, imgType, timelineType, cancellationToken);

            // Reading back from the repository gives the caller what was stored, which is null if
            // the download removed the image or none exists.
            return await GetOfflineImageAsync(entityId, linkedEntityId, entryNumberKey, timelineType, imgType);
        }

        public async Task<bool> DeleteImageAsync(Guid pregnancyEntityId, Guid linkedEntityId, int entryNumberKey, TimelineType timelineType, CancellationToken cancellationToken)
        {
            var result = await _httpService.Post<bool>($"api/TimelineApi/DeleteImage/{pregnancyEntityId}/{linkedEntityId}/{entryNumberKey}/{timelineType}", new Dictionary<string, string>(), cancellationToken);
            // Local copies are removed only after the server reports success, so a failed call
            // leaves the cache intact; result.Value itself is not checked here.
            if (result == null || !result.Success)
                return false;

            await _timelineRepository.DeleteAllImageVersionsAsync(pregnancyEntityId, linkedEntityId, entryNumberKey, timelineType);

            return true;
        }

        public async Task<bool> UpdateImageAsync(Guid pregnancyEntityId, Guid linkedEntityId, int entryNumberKey, byte[] imageData, TimelineType timelineType, CancellationToken cancellationToken)
        {
            var image = new TimelineImage { TimelineType = timelineType, ImageData = imageData };
            try
            {
                // Only the server copy changes; the cached image is replaced on a later
                // DownloadTimelineImageAsync whose save time is newer than the cached one.
                var result = await _httpService.Post<bool>($"api/TimelineApi/UpdateImage/{pregnancyEntityId}/{linkedEntityId}/{entryNumberKey}/{timelineType}", image, cancellationToken);
                if (result == null || !result.Success || !result.Value)
                    return false;
            }
            catch (TaskCanceledException)
            {
                // Cancellation returns false; any other exception propagates to the caller.
                return false;
            }

            return true;
        }

        public async Task DownloadTimelineAsync(Guid entityId, Guid linkedEntityId, TimelineType timelineType, CancellationToken cancellationToken)
        {
            // For any other timeline type the path stays empty and the request is still sent.
            var path = string.Empty;
            switch (timelineType)
            {
                case TimelineType.PregPlanner:
                    path = $"api/PregPlannerApi/v6/GetTimeline/{entityId}";
                    break;
                case TimelineType.Baby:
                    path = $"api/BabyApi/GetTimeline/{entityId}/{linkedEntityId}";
                    break;
                case TimelineType.Neonatal:
                    path = $"api/BabyDiaryApi/GetTimeline/{entityId}";
                    break;
            }

            var bNotLoaded = true;
            // The loop runs with bRetry at 4, 3, 2, 1 and 0, so there are up to five attempts with
            // no delay between them. It stops at the first successful, uncancelled result.
            var bRetry = 4;
            while (bNotLoaded && bRetry > -1)
            {
                var timelineResult = await _httpService.Post<Priderel.PatientPortal.ServiceModels.Timeline.TimelineModel>(path, new Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);
                // A success that arrives after cancellation is discarded and counts as a failed
                // attempt.
                if (timelineResult.Success && !cancellationToken.IsCancellationRequested)
                {
                    bNotLoaded = false;

                    // Planner timelines are stored under the pregnancy entity, and baby and
                    // neonatal timelines under the linked entity; GetOfflineTimelineAsync must be
                    // given the same id.
                    var trackingEntityId =
                        timelineType == TimelineType.PregPlanner
                            ? entityId
                            : linkedEntityId;

                    await _timelineRepository.UpsertTimelineModelAsync(trackingEntityId, timelineResult.Value);
                }
                bRetry -= 1;
            }
        }

        public async Task<Priderel.PatientPortal.ServiceModels.Timeline.TimelineModel> GetOfflineTimelineAsync(Guid timelineId)
        {
            return await _timelineRepository.GetTimelineModelAsync(timelineId);
        }

        public async Task<List<Guid>> GetRecommendedReadingAsync(Guid timelineId)
        {
            return await _timelineRepository.GetRecommendedReadingAsync(timelineId);
        }

        private async Task DownloadImageAsync(Guid pregnancyEntityId, Guid linkedEntityId, int entryNumberKey, NoteImageType imageType, TimelineType timelineType, CancellationToken cancellationToken)
        {
            var imgResult = await RequestImageAsync(pregnancyEntityId, linkedEntityId, entryNumberKey, imageType, timelineType, cancellationToken);
            // On failure or cancellation the cache is left unchanged.
            if (!imgResult.Success || cancellationToken.IsCancellationRequested)
                return;

            // A successful response without image data means the server has no image, so every
            // cached version of the entry, of all image types, is removed. Otherwise only the
            // requested type is upserted.
            if (imgResult.Value?.ImageData == null)
            {
                await _timelineRepository.DeleteAllImageVersionsAsync(pregnancyEntityId, linkedEntityId, entryNumberKey, timelineType);
            }
            else
            {
                await _timelineRepository.UpsertImageAsync(pregnancyEntityId, linkedEntityId, entryNumberKey, timelineType, imgResult.Value, imageType);
            }
        }

        private async Task<IEntryImage> GetOfflineImageAsync(Guid pregnancyEntityId, Guid linkedEntityId, int entryNumberKey, TimelineType timelineType, NoteImageType imgType)
        {
            return await _timelineRepository.GetImageAsync(pregnancyEntityId, linkedEntityId, entryNumberKey, timelineType, imgType);
        }

        private async Task<Result<TimelineImage>> RequestImageAsync(Guid pregnancyEntityId, Guid linkedEntityId, int entryNumberKey, NoteImageType imageType, TimelineType timelineType, CancellationToken cancellationToken)
        {
            var url =
                $"api/TimelineApi/GetImage/{pregnancyEntityId}/{linkedEntityId}/{entryNumberKey}/{timelineType}/{imageType}";
            return await _httpService.Post<TimelineImage>(url, new Dictionary<string, string>(), cancellationToken);
        }
    }
}
