/*
 * Holds one diary entry: a UTC timestamp, a preformatted local time string, text, and lists of
 * image and video metadata referenced by id. Nothing here converts between the two times.
 */
using System;
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.Timeline
{
    public class BabyDiaryEntry
    {
        public DateTime DateTimeUTC { get; set; }
        public string TimeLocalReadable { get; set; }
        public string Text { get; set; }
        
        public List<BabyDiaryImageMetadata> Images { get; set; }
        public List<BabyDiaryVideoMetadata> Videos { get; set; }
        
        /// <summary>
        /// Only derived types can call this, and it leaves Images and Videos null.
        /// </summary>
        protected BabyDiaryEntry() { }

        public BabyDiaryEntry(DateTime dateTimeUTC, string timeLocalReadable, string text, List<BabyDiaryImageMetadata> images, List<BabyDiaryVideoMetadata> videos)
        {
            this.DateTimeUTC = dateTimeUTC;
            this.TimeLocalReadable = timeLocalReadable;
            this.Text = text;
            this.Images = images;
            this.Videos = videos;
        }
    }
}
