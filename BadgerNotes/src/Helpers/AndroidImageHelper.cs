/*
 * Decodes image bytes with Android's BitmapFactory, scales the bitmap to fit the appointment image
 * size while keeping its proportions, and encodes the result as PNG bytes.
 */
using Android.Graphics;
using Priderel.PatientPortal.ServiceModels.Diary;
using Priderel.PatientPortal.ServiceModels.Image;
using Priderel.Shared.Mobile.Framework.Helpers;
using System;
using System.IO;

namespace BadgerNotes.Helpers
{
    public class AndroidImageHelper : IImageHelper
    {
        /*
         * Used to resize images such as from selecting the image from the native device
         * Uses functionality native to Android
         */
        public byte[] ResizeImageBytes(byte[] originalBytes)
        {
            var options = new BitmapFactory.Options
            {
                InMutable = false,
            };

            // If the bytes can't be decoded, DecodeByteArray returns null and the Width read below
            // throws.
            using (var original = BitmapFactory.DecodeByteArray(originalBytes, 0, originalBytes.Length, options))
            {
                //We want to resize images to the appointment image size
                ImageTypeSize appointmentSize = ImageHelpers.GetImageTypeSize(NoteImageType.Appointment);

                float scaleWidth = ((float)appointmentSize.MaxPixelWidth / original.Width);
                float scaleHeight = ((float)appointmentSize.MaxPixelHeight / original.Height);
                float px = appointmentSize.MaxPixelWidth / 2.0f;
                float py = appointmentSize.MaxPixelHeight / 2.0f;

                // The smaller factor keeps the aspect ratio and fits both limits, and it also
                // enlarges small images. With a 1000 by 1000 limit, a 2000x1000 image gives
                // factors 0.5 and 1.0, so the scale is 0.5 and the result is 1000x500. A 500x250
                // image gives 2 and 4, so it also becomes 1000x500.
                float scale = Math.Min(scaleWidth, scaleHeight);

                var matrix = new Matrix();
                matrix.SetScale(scale, scale, px, py);

                using (var scaledBitmap = Bitmap.CreateBitmap(original, 0, 0,
                    original.Width, original.Height, matrix, true))
                {
                    using (var ms = new MemoryStream())
                    {
                        // The output is always PNG, whatever the input format; PNG is lossless, so
                        // the quality value of 100 has no effect.
                        scaledBitmap.Compress(Bitmap.CompressFormat.Png, 100, ms);
                        return ms.ToArray();
                    }
                }
            }
        }
    }
}
