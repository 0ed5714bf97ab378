using Priderel.PatientPortal.ServiceModels.Video;

namespace BadgerNotes.Services.Interfaces;

/// <summary>
/// Contract for video details and local video files. Details may be null. DownloadVideoAsync
/// returns a nullable string, so callers must allow for no file path coming back.
/// </summary>
public interface IVideoService
{
  /// <summary>
  /// Gets the details of a video.
  /// </summary>
  /// <param name="entityId">The EntityId of the user you are requesting data for.</param>
  /// <param name="videoId">Corresponds to the property <see cref="VideoModel.VideoId"/> and the "id" query parameter.</param>
  /// <param name="cancellationToken">Cancellation token which will cancel the request.</param>
  Task<VideoData?> GetVideoDataAsync(Guid entityId, Guid videoId, CancellationToken cancellationToken);

  /// <summary>
  /// Downloads and saves the mp4 file of a video.
  /// </summary>
  /// <param name="entityId">The EntityId of the user you are requesting data for.</param>
  /// <param name="videoId">Corresponds to the property <see cref="VideoModel.VideoId"/> and the "id" query parameter.</param>
  /// <param name="filePath">The file path where to source the video - if empty we'll source this from the <see cref="VideoModel.File"/></param>
  /// <param name="cancellationToken">Cancellation token which will cancel the request.</param>
  Task<string?> DownloadVideoAsync(Guid entityId, Guid videoId, string filePath, CancellationToken cancellationToken);

  /// <summary>
  /// Removes the whole local videos folder, not a single video, so every downloaded file is lost.
  /// </summary>
  void DeleteVideosFolder();
}
