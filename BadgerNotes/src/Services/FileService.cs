/*
 * Downloads a file from a server route and keeps it in the offline file repository under a
 * caller-chosen storage key, and reads back files stored there earlier.
 */
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Services.WebServices.Http.Interfaces;
using BadgerNotes.Services.Interfaces;
using Priderel.PatientPortal.ServiceModels.Core.FileModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BadgerNotes.Services
{
    public class FileService : IFileService
    {
        private readonly IFileRepository _fileRepository;
        private readonly IHttpService _httpService;

        public FileService(IFileRepository fileRepository, IHttpService httpService)
        {
            _fileRepository = fileRepository;
            _httpService = httpService;
        }
        public async Task<IOfflineFile?> DownloadFileAsync(string route, string storageKey, System.Threading.CancellationToken cancellationToken)
        {
            // The POST has an empty form body, so the route alone identifies the file.
            var result = await _httpService.Post<FileModel>(route, new Dictionary<string, string> { }, cancellationToken, false
           ).ConfigureAwait(false);

            if (result.Success && result.Value != null)
            {
                // The downloaded model is written first and then read back, so the caller receives
                // the stored offline form rather than the raw model.
                await _fileRepository.UpdateOfflineFileAsync(storageKey, result.Value).ConfigureAwait(false);

                var offlineFile = await _fileRepository.GetOfflineFileAsync(storageKey).ConfigureAwait(false);

                return offlineFile;
            }

            // A failed call or an empty payload gives null and leaves any file already stored
            // under the key unchanged.
            return null;
        }

        public async Task<IOfflineFile?> GetOfflineFileAsync(string storageKey)
        {
            return await _fileRepository.GetOfflineFileAsync(storageKey).ConfigureAwait(false);
        }
    }
}
