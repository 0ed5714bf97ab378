/*
 * Describes a video by its id, the id of its thumbnail image and its alternative text. No value is
 * checked on construction.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.Timeline
{
    public class BabyDiaryVideoMetadata
    {
        public Guid VideoId { get; set; }
        public Guid ThumbnailImageId { get; set; }
        public string AltText { get; set; }

        protected BabyDiaryVideoMetadata() { }

        public BabyDiaryVideoMetadata(Guid videoId, Guid thumbnailImageId, string altText)
        {
            this.VideoId = videoId;
            this.ThumbnailImageId = thumbnailImageId;
            this.AltText = altText;
        }
    }
}
