/*
 * Fixed Guid identifiers for patient roles in the baby diary and maternity notes portals, with a
 * check for the GP access role.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.Security
{
    public static class PatientRoles
    {
        public static Guid BabyDiaryParentId = new Guid("5ae0767c-9822-474d-a8b7-67ca7520ffbe");
        public static Guid BabyDiaryFriendDiaryId = new Guid("4c8d55fb-c26c-452b-bdfe-6d55438f1489");
        public static Guid BabyDiaryFriendReportId = new Guid("E6523A76-F8CF-45E8-BB7B-1B330100D50F");
        public static Guid MaternityNotesPatientId = new Guid("83c845b2-3a53-49d5-ae57-1eea26aeb4d6");
        public static Guid MaternityNotesGPAccessId = new Guid("ec966f95-834c-4f03-a5e6-a3e7a76ff91e");

        /// <summary>
        /// Compares against the current value of MaternityNotesGPAccessId; any other id returns
        /// false.
        /// </summary>
        public static bool IsGPAccessRole(Guid roleId)
        {
            return roleId == MaternityNotesGPAccessId;
        }
    }
}
