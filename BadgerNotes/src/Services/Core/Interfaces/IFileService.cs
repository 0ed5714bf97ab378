/*
 * Downloads a file from a URL under a storage key and reads stored files back by that key.
 */
using BadgerNotes.Data.Models.Interfaces;

namespace BadgerNotes.Services.Core.Interfaces;

public interface IFileService
{
    Task<IOfflineFile> DownloadFileAsync(string url, string storageKey, CancellationToken cancellationToken);

    Task<IOfflineFile> GetOfflineFileAsync(string storageKey);
}
