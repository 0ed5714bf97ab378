/*
 * Pairs a photo-fetch status with the photo's raw bytes.
 */
using BadgerNotes.Enums;

namespace BadgerNotes.Models.Camera
{
    public class GetPhotoResult
	{
        public GetPhotoStatus Status { get; set; }
        public byte[] Data { get; set; }
    }
}
