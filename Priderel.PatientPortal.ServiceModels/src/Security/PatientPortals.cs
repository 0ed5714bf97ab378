/*
 * Fixed Guid identifiers for the patient portals, with a check for whether a portal id grants
 * maternity notes access.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.Security
{
    public static class PatientPortals
    {
        public static Guid BabyDiaryId = new Guid("1D550C59-9E32-497E-9977-BBC572EDF25C");
        public static Guid MaternityNotesId = new Guid("c5cb0633-d4f0-469e-b843-45b79f0dd5b3");
        public static Guid BadgerNotesId = new Guid("aad572e8-8151-444a-91b9-6c76f352305a");

        /// <summary>
        /// Starts as Guid.Empty and is shared process-wide until something assigns it.
        /// </summary>
        public static Guid CurrentPortalId;

        /// <summary>
        /// True for exactly two ids, MaternityNotesId and BadgerNotesId, compared against their
        /// current field values. Any other id gives false.
        /// </summary>
        public static bool HasAccessToMaternityNotes(Guid currentPortalId)
        {
            return currentPortalId == MaternityNotesId || currentPortalId == BadgerNotesId;
        }
    }
}
