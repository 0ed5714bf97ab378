// Stand-in for Plugin.Media: the camera and the gallery are the phone's. Taking or picking a photo hands
// back the picture file the phone holds (BadgerNotes.Device.Phone.PictureFile), or null, as when the user
// cancels, when it holds none. The options are held; no resizing or rotating is done.
using BadgerNotes.Device;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new PhoneMedia();
    }

    sealed class PhoneMedia : IMedia
    {
        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;
        public Task<MediaFile?> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(Picture());
        public Task<MediaFile?> PickPhotoAsync(PickMediaOptions? options = null) => Task.FromResult(Picture());

        static MediaFile? Picture() => Phone.PictureFile is { } path ? new MediaFile(path) : null;
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile?> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile?> PickPhotoAsync(PickMediaOptions? options = null);
    }

    public enum PhotoSize { MaxWidthHeight }

    public class PickMediaOptions
    {
        public bool RotateImage { get; set; }
        public bool SaveMetaData { get; set; }
        public PhotoSize PhotoSize { get; set; }
        public int MaxWidthHeight { get; set; }
    }

    public class StoreCameraMediaOptions : PickMediaOptions
    {
        public string? Name { get; set; }
        public string? Directory { get; set; }
        public bool SaveToAlbum { get; set; }
    }

    public class MediaFile(string path)
    {
        public string Path { get; } = path;
        public Stream GetStreamWithImageRotatedForExternalStorage() => File.OpenRead(Path);
    }

    public class MediaPermissionException(params string[] permissions) : Exception($"Permissions not granted: {string.Join(", ", permissions)}")
    {
    }
}
