/*
 * Plain data holder for one birth: the date is a UTC DateTime, while weight, gender, delivery type
 * and outcome are kept as free text.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.PregnancyPlanner
{
    public class BirthModel
    {
        public string BirthMessageHeader { get; set; }

        public string BirthMessage { get; set; }

        public string BabyName { get; set; }

        public DateTime BirthDateUtc { get; set; }

        public string DeliveryType { get; set; }

        public string BabyGender { get; set; }

        public string BabyWeight { get; set; }

        public string Outcome { get; set; }
    }
}
