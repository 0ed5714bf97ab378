/*
 * Pairs a baby's entity id with a diary entity id and first name.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.BabiesTimeline
{
    public  class BabyModel
    {
        public Guid BabyEntityId { get; set; }
        public Guid BabyDiaryEntityId { get; set; }
        public string BabyFirstname { get; set; }
    }
}
