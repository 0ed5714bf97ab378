/*
 * Identifies a diary image, its thumbnail and its alternative text.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.Diary
{
    public class DiaryImage
    {
        public Guid Id { get; set; }

        public Guid ThumbnailId { get; set; }

        public string Alt { get; set; }
    }
}
