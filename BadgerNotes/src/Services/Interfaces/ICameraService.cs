/*
 * Takes or picks a photo; both calls return a GetPhotoResult.
 */
using BadgerNotes.Models.Camera;

namespace BadgerNotes.Services.Interfaces;

public interface ICameraService
{
    Task<GetPhotoResult> TakePhotoAsync();

    Task<GetPhotoResult> PickPhotoAsync();
}
