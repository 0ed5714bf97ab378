/*
 * Resolves a local cache path for an image and downloads and saves the image when it is not
 * cached. The existence check looks under the system temp folder. On a miss while online, the
 * bytes are fetched either by a GET download or by a POST that returns ImageData, then written
 * through the file helper to the same relative path.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using BadgerNotes.Models.Http;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using Priderel.PatientPortal.ServiceModels.Diary;
using Priderel.PatientPortal.ServiceModels.Image;

namespace BadgerNotes.Services;

public class ImageService : IImageService
{
    private const string RootDir = "CachedImages";

    private readonly IHttpService _httpService;
    private readonly IFileHelper _fileHelper;

    public ImageService(IHttpService httpService,
        IFileHelper fileHelper)
    {
        _httpService = httpService;
        _fileHelper = fileHelper;
    }

    /// <summary>
    /// Returns the relative cache path on a hit or after a successful download, an empty string
    /// when the download fails, and null when offline with no cached copy. For example, context
    /// "NoteTemplates", a non-empty group id and type ObjectiveData give
    /// CachedImages/NoteTemplates/{groupId}/ObjectiveData/{imageId}.png. With an empty group id the
    /// group folder is left out.
    /// </summary>
    public async Task<string> GetImagePathAsync(Guid imageId, NoteImageType imageType, string contextDirectory, string url, 
        System.Threading.CancellationToken cancellationToken, bool isOnline, Guid groupId = default, bool useGetRequest = false)
    {
        var contextRootDir = Path.Combine(RootDir, contextDirectory);
        
        // Update the entityDir path to be either a directory or a file
        var entityDir = groupId != Guid.Empty ? Path.Combine(contextRootDir, groupId.ToString()) : contextRootDir;

        var filename = $"{imageId}.png";
        
        var imageTypeDir = Path.Combine(entityDir, imageType.ToString());
        var pathToReturn = Path.Combine(imageTypeDir, filename);

        // Check file exists
        if (File.Exists(Path.Combine(Path.GetTempPath(), pathToReturn)))
        {
            return pathToReturn;
        }

        if (isOnline)
        {
            byte[] fileContents;
            
            if (useGetRequest)
            {
                var result = await _httpService.DownloadFile(url, cancellationToken);
            
                if (!result.Success)
                {
                    return string.Empty;
                }
            
                fileContents = result.Value.FileContents;
            }
            else
            {
                var result = await _httpService.Post<ImageData>(url, new Dictionary<string, string>(), cancellationToken);

                if (!result.Success)
                {
                    return string.Empty;
                }

                fileContents = result.Value.Bytes;
            }
            
            _fileHelper.CreateDirectory(RootDir);
            
            // Create the context directory (e.g., CachedImages/NoteTemplates)
            _fileHelper.CreateDirectory(entityDir);
            
            // Create the image type directory (e.g., CachedImages/NoteTemplates/ObjectiveData)
            _fileHelper.CreateDirectory(imageTypeDir);

            _fileHelper.WriteByteArrayToFile(pathToReturn, fileContents);

            return pathToReturn;
        }

        return null;
    }

    public void DeleteAllCachedImages()
    {
        // Removes the whole CachedImages folder recursively, so every later request is a miss
        // until the images are downloaded again.
        Directory.Delete(RootDir, true);
    }
}
