/*
 * Holds one baby's entity id, first name and local date of birth; Babies.ToString reads only
 * FirstName and skips blank ones.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.CareRecord
{
    public class Baby
    {
        public Guid BabyEntityId { get; set; }

        public string FirstName { get; set; }

        public DateTime DateOfBirthLocal { get; set; }

        public Baby()
        {

        }

        public Baby(Guid babyEntityId, string firstName, DateTime dateOfBirthLocal)
        {
            BabyEntityId = babyEntityId;
            FirstName = firstName;
            DateOfBirthLocal = dateOfBirthLocal;
        }
    }
}
