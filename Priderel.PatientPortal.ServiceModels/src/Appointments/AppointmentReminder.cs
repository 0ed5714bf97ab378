/*
 * Describes one appointment reminder by entity id and appointment time. Depending on which
 * constructor is used, it also holds either a location with SMS, email and push switches, or an
 * appointment type.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.Appointments
{
    public class AppointmentReminder
    {
        public Guid EntityId { get; set; }
        public string AppointmentLocation { get; set; }
        public DateTime AppointmentDatetime { get; set; }

        public bool MatNotesSmsRemindersEnabled { get; set; }
        public bool MatNotesEmailRemindersEnabled { get; set; }
        public bool MatNotesPushRemindersEnabled { get; set; }

        public string TypeOfAppointment { get; set; }

        public AppointmentReminder() { }

        /// <summary>
        /// Fills the location and the three channel switches; TypeOfAppointment stays null.
        /// </summary>
        public AppointmentReminder(Guid entityId, string appointmentLocation, DateTime appointmentDatetime, bool matNotesSmsRemindersEnabled, bool matNotesEmailRemindersEnabled, bool matNotesPushRemindersEnabled)
        {
            this.EntityId = entityId;
            this.AppointmentLocation = appointmentLocation;
            this.AppointmentDatetime = appointmentDatetime;
            this.MatNotesSmsRemindersEnabled = matNotesSmsRemindersEnabled;
            this.MatNotesEmailRemindersEnabled = matNotesEmailRemindersEnabled;
            this.MatNotesPushRemindersEnabled = matNotesPushRemindersEnabled;
        }
        
        /// <summary>
        /// Fills only id, time and type; the location stays null and every channel switch stays
        /// false.
        /// </summary>
        public AppointmentReminder(Guid entityId, DateTime appointmentDatetime, string typeOfAppointment)
        {
            this.EntityId = entityId;
            this.AppointmentDatetime = appointmentDatetime;
            this.TypeOfAppointment = typeOfAppointment;
        }

    }

}
