/*
 * One diary entry with its time, text, title, care location, images and videos.
 */
using System;
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.Diary
{
    public class DiaryEntry
    {
        public Guid BabyDiaryEntityId { get; set; }

        public DateTime Time { get; set; }

        public string Text { get; set; }

        public List<DiaryImage> Images { get; set; }

        public string Title { get; set; }

        public string CareLocation { get; set; }

        public List<DiaryVideo> Videos { get; set; }

        /// <summary>
        /// Creates empty image and video lists so that callers can add to them without a null
        /// check.
        /// </summary>
        public DiaryEntry()
        {
            Images = new List<DiaryImage>();
            Videos = new List<DiaryVideo>();
        }
    }
}
