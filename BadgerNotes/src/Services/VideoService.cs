/*
 * Fetches video metadata and downloads video files from the API, caching downloads in a videos
 * folder inside the temp directory. At most one downloaded video is kept, because the folder is
 * wiped before each new download and after any failed one. Both calls return null without trying
 * the API when there is no internet access.
 */
using BadgerNotes.Models.Http;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using Priderel.PatientPortal.ServiceModels.Video;
using Microsoft.Maui.Networking;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using BadgerNotes.Helpers;

namespace BadgerNotes.Services
{
    public class VideoService : IVideoService
    {
        private readonly IHttpService _httpService;
        private readonly ILogService _logService;
        private readonly IConnectivity _connectivity;
        /// <summary>
        /// Path.GetTempPath ends with a directory separator, so this is the temp path followed by
        /// "videos/". Callers' file names are appended to it directly.
        /// </summary>
        private readonly string _videosFolderPath = $"{Path.GetTempPath()}videos/";

        public VideoService(IHttpService httpService, ILogService logService, IConnectivity connectivity)
        {
            _httpService = httpService;
            _logService = logService;
            _connectivity = connectivity;
        }

        public async Task<VideoData?> GetVideoDataAsync(Guid entityId, Guid videoId, CancellationToken cancellationToken)
        {
            if (_connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return null;
            }

            var result = await _httpService.Post<VideoData>($"api/BabyDiaryApi/GetVideoData/{entityId}/{videoId}", new System.Collections.Generic.Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);

            // Returns null when the API call fails.
            return result.Success ? result.Value : null;
        }

        public async Task<string?> DownloadVideoAsync(Guid entityId, Guid videoId, string filePath, CancellationToken cancellationToken)
        {
            if (_connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return null;
            }

            try
            {
                // filePath is relative to the videos folder, and a file already present is
                // returned without contacting the server.
                var videoFilePath = _videosFolderPath + filePath;

                if (File.Exists(videoFilePath))
                {
                    return videoFilePath;
                }

                //Delete the videos folder before downloading the latest video.
                DeleteVideosFolder();

                Result<string> result = await _httpService.DownloadVideoStreamToFileAsync($"api/BabyDiaryApi/DownloadVideo/{entityId}/{videoId}", videoFilePath, cancellationToken).ConfigureAwait(false);

                // On success the path reported by the HTTP service is returned; any other outcome
                // falls through to the cleanup below.
                if (result.Success)
                {
                    return result.Value;
                }
            }
            catch (Exception ex)
            {
                await _logService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(), ex).ConfigureAwait(false);
            }

            // Reached after a failed download or an exception. Removing the folder discards any
            // partly written file, and the empty string lets callers tell failure apart from the
            // offline null.
            DeleteVideosFolder();

            return string.Empty;
        }

        public void DeleteVideosFolder()
        {
            // The existence check avoids the exception Directory.Delete throws for a missing
            // folder; true deletes its contents recursively.
            if (Directory.Exists(_videosFolderPath))
            {
                Directory.Delete(_videosFolderPath, true);
            }
        }
    }
}
