/*
 * Carries a GP access note. It holds the portal user and entity it belongs to, the writer's name,
 * email address, professional role, surgery and phone number, when the consultation occurred in
 * UTC, the reason, and the notes.
 */
namespace Priderel.PatientPortal.ServiceModels.GPAccess
{
    using System;

    public class GPAccessNoteModel
    {
        public GPAccessNoteModel()
        {
        }

        /// <summary>
        /// Copies each of the ten arguments to its matching property without checking any of them,
        /// so null strings pass straight through.
        /// </summary>
        public GPAccessNoteModel(
            Guid patientPortalUserId, 
            Guid entityId, 
            string usersName, 
            string userEmailAddress, 
            string professionalRole, 
            string surgeryName, 
            string contactTelephoneNumber, 
            DateTime consultationOccurredOnUTC, 
            string reasonForConsultation, 
            string notes)
        {
            PatientPortalUserId = patientPortalUserId;
            EntityId = entityId;
            UsersName = usersName;
            UserEmailAddress = userEmailAddress;
            ProfessionalRole = professionalRole;
            SurgeryName = surgeryName;
            ContactTelephoneNumber = contactTelephoneNumber;
            ConsultationOccurredOnUTC = consultationOccurredOnUTC;
            ReasonForConsultation = reasonForConsultation;
            Notes = notes;
        }

        public Guid PatientPortalUserId { get; set; }
        
        public Guid EntityId { get; set; } 
        
        public string UsersName { get; set; }

        public string UserEmailAddress { get; set; }

        public string ProfessionalRole { get; set; }

        public string SurgeryName { get; set; }

        public string ContactTelephoneNumber { get; set; }

        /// <summary>
        /// The UTC time is marked only by the name; nothing here converts the value or checks its
        /// DateTime kind.
        /// </summary>
        public DateTime ConsultationOccurredOnUTC { get; set; }

        public string ReasonForConsultation { get; set; }

        public string Notes { get; set; }
    }
}
