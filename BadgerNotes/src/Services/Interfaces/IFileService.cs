/*
 * Contract for downloading a file from a URL into storage under a key and later reading it back by
 * that key.
 */
using BadgerNotes.Data.Models.Interfaces;
using System.Threading;
using System.Threading.Tasks;

namespace BadgerNotes.Services.Interfaces
{
    public interface IFileService
    {
        Task<IOfflineFile> DownloadFileAsync(string url, string storageKey, CancellationToken cancellationToken);

        Task<IOfflineFile> GetOfflineFileAsync(string storageKey);
    }
}
