/*
 * Carries one image's identifier, MIME type, raw bytes, file extension and note image type as an
 * API response, built either as a failure carrying a message or as a success holding all five
 * values.
 */
using Priderel.PatientPortal.ServiceModels.ApiResponses;
using Priderel.PatientPortal.ServiceModels.Diary;
using System;

namespace Priderel.PatientPortal.ServiceModels.Image
{
    public class ImageData : BaseApiResponse
    {
        public Guid ImageId { get; set; }
        public string MimeType { get; set; }
        public byte[] Bytes { get; set; }
        public string FileExtension { get; set; }
        public NoteImageType NoteImageType { get; set; }

        protected ImageData()
        {

        }

        /// <summary>
        /// The image properties stay at their defaults here, so Bytes and MimeType are null and
        /// ImageId is Guid.Empty.
        /// </summary>
        public ImageData(bool success, string failureMessage) : base(success, failureMessage)
        {
        }

        /// <summary>
        /// Always reports success with a null failure message, and keeps the caller's byte array
        /// reference rather than a copy.
        /// </summary>
        public ImageData(Guid imageId, string mimeType, byte[] bytes, string fileExtension, NoteImageType noteImageType) : base(true, null)
        {
            ImageId = imageId;
            MimeType = mimeType;
            Bytes = bytes;
            FileExtension = fileExtension;
            NoteImageType = noteImageType;
        }
    }
}
