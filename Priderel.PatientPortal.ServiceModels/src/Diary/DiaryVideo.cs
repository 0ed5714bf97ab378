/*
 * Identifies a video and an associated image by id, set through the two-argument constructor or
 * the setters.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.Diary
{
    public class DiaryVideo
    {
        public Guid Id { get; set; }
        public Guid ImageId { get; set; }

        public DiaryVideo()
        {
        }

        public DiaryVideo(Guid id, Guid imageId)
        {
            Id = id;
            ImageId = imageId;
        }
    }
}
