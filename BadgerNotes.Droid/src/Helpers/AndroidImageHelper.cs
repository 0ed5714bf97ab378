/*
 * Scales an encoded image so that it fits inside the maximum pixel width and height defined for
 * the uncategorised note image type, keeping its aspect ratio, and re-encodes the result as JPEG.
 * The bytes are decoded into a bitmap, a uniform scale matrix is built from the smaller of the two
 * size ratios, a scaled copy is created, and that copy is compressed into a memory stream whose
 * contents are returned.
 */
using Android.Graphics;
using BadgerNotes.Services.Interfaces;
using Priderel.PatientPortal.ServiceModels.Diary;
using Priderel.PatientPortal.ServiceModels.Image;
using Priderel.Shared.Mobile.Framework.EventTracker;
using Priderel.Shared.Mobile.Framework.EventTracker.Enums;
using Priderel.Shared.Mobile.Framework.Helpers;
using Prism.Ioc;
using Prism.Plugin.Popups.Services;
using Rg.Plugins.Popup.Pages;
using System;
using System.IO;
using Xamarin.CommunityToolkit.Extensions;

namespace BadgerNotes.Droid.Helpers
{
    public class AndroidImageHelper : IImageHelper
    {
        public byte[] ResizeImageBytes(byte[] originalBytes)
        {
            byte[] resizedImageBytes;
            // The decoded bitmap is only read, never drawn on, so it does not need to be mutable.
            var options = new BitmapFactory.Options { InMutable = false };

            // DecodeByteArray returns null for bytes it cannot decode, and the Width access below
            // then throws.
            using (var originalImage = BitmapFactory.DecodeByteArray(originalBytes, 0, originalBytes.Length, options))
            {
                var imageType = ImageHelpers.GetImageTypeSize(NoteImageType.Uncategorised);
                // Each ratio is the target size over the actual size. For example, if the limits
                // were 1000x1000 and the image were 2000x1000, the ratios would be 0.5 and 1.0.
                var firstRatio = (float)imageType.MaxPixelWidth / originalImage.Width;
                var secondRatio = (float)imageType.MaxPixelHeight / originalImage.Height;
                var middleX = imageType.MaxPixelWidth / 2f;
                var middleY = imageType.MaxPixelHeight / 2f;

                // Taking the smaller ratio makes both sides fit. In the example above this gives
                // 0.5 and an output of 1000x500. An image smaller than both limits gets a factor
                // above 1 and is scaled up.
                var scaleFactor = Math.Min(firstRatio, secondRatio);
                var matrix = new Matrix();
                matrix.SetScale(scaleFactor, scaleFactor, middleX, middleY);


                // Filtering smooths the pixels while scaling. Both bitmaps are disposed by the
                // using blocks once the JPEG bytes are copied out.
                using (var cardBmp = Bitmap.CreateBitmap(originalImage, 0, 0, originalImage.Width, originalImage.Height, matrix, filter: true))
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        // Quality 100 is the highest JPEG setting, so size is reduced by the pixel
                        // dimensions rather than by compression.
                        cardBmp.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                        resizedImageBytes = stream.ToArray();
                    }
                }
            }

            return resizedImageBytes;
        }
    }
}
