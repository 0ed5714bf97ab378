// Stand-in for the phone's camera and photo gallery as the app's ICameraService (the app's own
// CameraService asks Essentials' Permissions, which plain net10.0 cannot answer). Taking or choosing
// a photo asks the phone's permission prompt, then hands back the picture the phone holds
// (Phone.PictureFile), or no photo, as when the user cancels, when it holds none.
// The app's services are not a dependency of the phone, so this file is compiled by the programs that
// hold both (the host and the tests), which register it after the app's own registrations:
//     containerRegistry.Register<ICameraService, PhoneCamera>();
using BadgerNotes.Enums;
using BadgerNotes.Models.Camera;
using BadgerNotes.Services.Interfaces;
using Microsoft.Maui.ApplicationModel;

namespace BadgerNotes.Device;

public sealed class PhoneCamera : ICameraService
{
    public Task<GetPhotoResult> TakePhotoAsync() => PictureAsync<Permissions.Camera>();

    public Task<GetPhotoResult> PickPhotoAsync() => PictureAsync<Permissions.Photos>();

    static async Task<GetPhotoResult> PictureAsync<TPermission>() where TPermission : Permissions.BasePermission, new()
    {
        if (await Phone.Permissions.RequestAsync<TPermission>() != PermissionStatus.Granted)
            return new GetPhotoResult { Status = GetPhotoStatus.NoPermissionsGranted };
        return Phone.PictureFile is { } path
            ? new GetPhotoResult { Status = GetPhotoStatus.Success, Data = await File.ReadAllBytesAsync(path) }
            : new GetPhotoResult { Status = GetPhotoStatus.NoPhotoTaken };
    }
}
