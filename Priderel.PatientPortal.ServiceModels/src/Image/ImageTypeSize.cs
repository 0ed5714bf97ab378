/*
 * Maps a note image type to the largest pixel box an image of that type may take. GetImageTypeSize
 * builds a new size object on each call.
 */
using Priderel.PatientPortal.ServiceModels.Diary;

namespace Priderel.PatientPortal.ServiceModels.Image
{
	public class ImageTypeSize
	{
		public int MaxPixelWidth { get; set; }
		public int MaxPixelHeight { get; set; }

		public ImageTypeSize(int maxPixelWidth, int maxPixelHeight)
		{
			MaxPixelWidth = maxPixelWidth;
			MaxPixelHeight = maxPixelHeight;
		}
	}

	public static class ImageHelpers
	{
		public static ImageTypeSize GetImageTypeSize(NoteImageType imageType)
		{
			switch (imageType)
			{
				case NoteImageType.TimelineInitialUpload:
					return new ImageTypeSize(680, 680);
				case NoteImageType.TimelineContentWeb:
					return new ImageTypeSize(340, 340);
				// Any type other than the two listed throws a general Exception instead of
				// returning a size.
				default:
					throw new System.Exception("Unsupported image type");
			}
		}

	}
}
