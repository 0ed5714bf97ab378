/*
 * Pairs an image id with its alternative text; only derived types can reach the protected
 * parameterless constructor.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.Timeline
{
    public class BabyDiaryImageMetadata
    {
        public Guid ImageId { get; set; }
        public string AltText { get; set; }

        protected BabyDiaryImageMetadata() { }

        public BabyDiaryImageMetadata(Guid imageId, string altText)
        {
            this.ImageId = imageId;
            this.AltText = altText;
        }
    }
}
