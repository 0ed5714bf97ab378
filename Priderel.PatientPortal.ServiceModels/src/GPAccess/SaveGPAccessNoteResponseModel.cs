/*
 * Pairs the portal user and entity ids with a note's creation time in UTC, as the response to
 * saving a GP access note.
 */
namespace Priderel.PatientPortal.ServiceModels.GPAccess
{
    using System;

    public class SaveGPAccessNoteResponseModel
    {
        public SaveGPAccessNoteResponseModel()
        {
        }

        public SaveGPAccessNoteResponseModel(Guid patientPortalUserId, Guid entityId, DateTime noteCreatedOnDateTimeUTC)
        {
            PatientPortalUserId = patientPortalUserId;
            EntityId = entityId;
            NoteCreatedOnDateTimeUTC = noteCreatedOnDateTimeUTC;
        }

        public Guid PatientPortalUserId { get; set; }

        public Guid EntityId { get; set; }

        public DateTime NoteCreatedOnDateTimeUTC { get; set; }
    }
}
