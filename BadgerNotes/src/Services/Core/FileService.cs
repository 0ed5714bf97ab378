/*
 * Downloads a file record by posting an empty form to a caller-given route through IHttpService,
 * saves a successful response in the file repository under storageKey, and reads it back. A failed
 * or empty response returns null and leaves the repository unchanged. GetOfflineFileAsync only
 * reads what an earlier download stored.
 */
using BadgerNotes.Services.Core.Interfaces;

namespace BadgerNotes.Services.Core;

public class FileService : IFileService
{
    private readonly Data.Repositories.Interfaces.IFileRepository _fileRepository;
    private readonly IHttpService _httpService;

    public FileService(
        Data.Repositories.Interfaces.IFileRepository fileRepository,
        IHttpService httpService)
    {
        _fileRepository = fileRepository;
        _httpService = httpService;
    }

    public async Task<Data.Models.Interfaces.IOfflineFile> DownloadFileAsync(
        string route, string storageKey, CancellationToken cancellationToken)
    {
        var response = await _httpService.Post<Priderel.PatientPortal.ServiceModels.Core.FileModel.FileModel>(route, new Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);

        if (response.Success && response.Value != null)
        {
            await _fileRepository.UpdateOfflineFileAsync(storageKey, response.Value).ConfigureAwait(false);
            // The record is read back after saving, so callers get the repository's stored offline
            // file rather than the raw response model.
            return await _fileRepository.GetOfflineFileAsync(storageKey).ConfigureAwait(false);
        }

        return null!;
    }

    public async Task<Data.Models.Interfaces.IOfflineFile> GetOfflineFileAsync(string storageKey)
    {
        return await _fileRepository.GetOfflineFileAsync(storageKey).ConfigureAwait(false);
    }
}
