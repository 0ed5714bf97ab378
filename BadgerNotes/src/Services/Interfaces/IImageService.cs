/*
 * Resolves an image to a local path and can delete all cached images.
 */
using Priderel.PatientPortal.ServiceModels.Diary;

namespace BadgerNotes.Services.Interfaces;

public interface IImageService
{
    /// <summary>
    /// entityId and useGetRequest are optional, so they must come last, after the required
    /// isOnline.
    /// </summary>
    Task<string> GetImagePathAsync(
        Guid imageId,
        NoteImageType imageType,
        string contextDirectory,
        string url,
        CancellationToken cancellationToken,
        bool isOnline,
        Guid entityId = default,
        bool useGetRequest = false);

    void DeleteAllCachedImages();
}
