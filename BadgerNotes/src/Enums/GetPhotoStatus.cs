/*
 * Photo request outcomes with explicit, non-contiguous codes; zero means Success.
 */
namespace BadgerNotes.Enums
{
    public enum GetPhotoStatus
    {
        Success = 0,
        CameraUnsupported = 1,
        NoPermissionsGranted = 3,
        NoPhotoTaken = 5,
        Failure = 6
    }
}
