using BadgerNotes.Enums;
using BadgerNotes.Models.Camera;
using BadgerNotes.Services.Interfaces;
using Microsoft.Maui.ApplicationModel;
using Plugin.Media;
using Plugin.Media.Abstractions;

namespace BadgerNotes.Services
{
    /// <summary>
    /// Wraps the media plugin so callers get a status instead of exceptions; both entry points
    /// never throw, and Data is set only when Status is Success.
    /// </summary>
    public class CameraService : ICameraService
    {
        /// <summary>
        /// Get a photo from the camera
        /// </summary>
        /// <returns>A task containing a GetPhotoResult</returns>
        public async Task<GetPhotoResult> TakePhotoAsync()
        {
            //Check to see if the camera is available and photos are supported
            if (CrossMedia.Current.IsCameraAvailable == false || CrossMedia.Current.IsTakePhotoSupported == false)
            {
                // Checked before any permission prompt, so a device with no camera never asks the
                // user for camera access.
                return new GetPhotoResult { Status = GetPhotoStatus.CameraUnsupported };
            }

            // Permission errors raised by the plugin itself are mapped below to the same
            // NoPermissionsGranted status as a refused prompt.
            try
            {
                //Check for camera permissions
                if (await HasPermissionsAsync<Permissions.Camera>() == false)
                    return new GetPhotoResult { Status = GetPhotoStatus.NoPermissionsGranted };

                //Take the photo 
                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Name = $"Diary_Image_{DateTime.Now:yyyy_MM_dd_HH_mm_ss}",
                    SaveToAlbum = false,
                    Directory = "TempPhoto",
                    RotateImage = true,
                    SaveMetaData = false,
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 680
                });

                //If they cancelled, status is NoPhotoTaken
                if (file == null)
                {
                    // A null file means the user backed out of the camera, which is reported
                    // separately from a failure.
                    return new GetPhotoResult { Status = GetPhotoStatus.NoPhotoTaken };
                }

                //Process the result
                return new GetPhotoResult
                {
                    Status = GetPhotoStatus.Success,
                    Data = await GetImageData(file)
                };
            }
            catch (MediaPermissionException)
            {
                // Must stay ahead of the general catch, otherwise permission errors would be
                // reported as Failure.
                return new GetPhotoResult { Status = GetPhotoStatus.NoPermissionsGranted };
            }
            catch (Exception)
            {
                // Any other error, including one while reading the image bytes, ends as Failure
                // rather than reaching the caller.
                return new GetPhotoResult { Status = GetPhotoStatus.Failure };
            }
        }

        /// <summary>
        /// Get a photo from the device's photo library
        /// </summary>
        /// <returns>A task containing a GetPhotoResult</returns>
        public async Task<GetPhotoResult> PickPhotoAsync()
        {
            //Check to see if picking photos is supported
            if (CrossMedia.Current.IsPickPhotoSupported == false)
            {
                // Reuses CameraUnsupported for a device that cannot pick photos, so callers cannot
                // tell the two cases apart by status.
                return new GetPhotoResult { Status = GetPhotoStatus.CameraUnsupported };
            }

            try
            {
                //Check for photo permissions
                if (await HasPermissionsAsync<Permissions.Photos>() == false)
                    return new GetPhotoResult { Status = GetPhotoStatus.NoPermissionsGranted };

                //Pick the photo
                var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    RotateImage = true,
                    SaveMetaData = false,
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 680
                });

                //If they cancelled, status is NoPhotoTaken
                if (file == null)
                {
                    // A null file means the user closed the picker without choosing.
                    return new GetPhotoResult { Status = GetPhotoStatus.NoPhotoTaken };
                }

                //Process the result
                return new GetPhotoResult
                {
                    Status = GetPhotoStatus.Success,
                    Data = await GetImageData(file)
                };
            }
            catch (MediaPermissionException)
            {
                return new GetPhotoResult { Status = GetPhotoStatus.NoPermissionsGranted };
            }
            catch (Exception)
            {
                return new GetPhotoResult { Status = GetPhotoStatus.Failure };
            }
        }

        /// <summary>
        /// Granted and Limited both count as access, so a partial photo library grant still lets
        /// the pick go ahead. The user is prompted only when the first check fails.
        /// </summary>
        public async Task<bool> HasPermissionsAsync<TPermission>()
            where TPermission : Permissions.BasePermission, new()
        {
            //Check status for permissions
            var permissions = await Permissions.CheckStatusAsync<TPermission>();

            //If we already have permissions, return true
            if (permissions == PermissionStatus.Granted ||
                permissions == PermissionStatus.Limited)
            {
                return true;
            }

            //Otherwise, request permissions
            permissions = await Permissions.RequestAsync<TPermission>();

            //If these permission were granted return true
            if (permissions == PermissionStatus.Granted ||
                permissions == PermissionStatus.Limited)
            {
                return true;
            }

            //Otherwise, return false
            return false;
        }

        /// <summary>
        /// Reads the whole photo into memory; the plugin options above cap its longer side at 680
        /// pixels, which keeps the array small.
        /// </summary>
        private async Task<byte[]> GetImageData(MediaFile file)
        {
            // Takes the stream with rotation already applied, matching RotateImage on the capture
            // options.
            var fileStream = file.GetStreamWithImageRotatedForExternalStorage();

            try
            {
                using var ms = new MemoryStream();
                await fileStream.CopyToAsync(ms);
                return ms.ToArray();
            }
            finally
            {
                // The stream is disposed even when the copy throws; the exception then reaches the
                // caller's general catch.
                if (fileStream != null)
                    await fileStream.DisposeAsync();
            }
        }
    }
}
