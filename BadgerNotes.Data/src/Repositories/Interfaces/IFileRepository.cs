using System.Threading.Tasks;
using BadgerNotes.Data.Models.Interfaces;
using Priderel.PatientPortal.ServiceModels.Core.FileModel;

namespace BadgerNotes.Data.Repositories.Interfaces;

/// <summary>
/// IFileRepository
/// </summary>
public interface IFileRepository
{
    /// <summary>
    /// Gets the offline file asynchronous.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <returns>Task</returns>
    Task<IOfflineFile> GetOfflineFileAsync(string key);

    /// <summary>
    /// Checks if there is an offline file.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <returns>Task</returns>
    Task<bool> HasFileAsync(string key);

    /// <summary>
    /// Deletes the offline file asynchronous.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <returns>Task</returns>
    Task DeleteOfflineFileAsync(string key);

    /// <summary>
    /// Upserts the offline file asynchronous.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="fileModel">The file model.</param>
    /// <returns>Task</returns>
    Task UpdateOfflineFileAsync(string key, FileModel fileModel);

    /// <summary>
    /// Deletes all offline files asynchronous.
    /// </summary>
    /// <returns>Task</returns>
    Task DeleteAllOfflineFilesAsync();
}
