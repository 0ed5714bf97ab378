using System;

namespace Priderel.PatientPortal.ServiceModels.Appointments
{
    /// <summary>
    /// Appointment with location and notes; blank text fields are replaced with DefaultValue.
    /// </summary>
    public class AppointmentModel : AppointmentBaseModel
    {
        /// <summary>
        /// A static field, not a constant, so changing it at run time changes the default for every
        /// appointment built after that.
        /// </summary>
        public static string DefaultValue = "Not specified";

        public string Location { get; set; }
        public string Reason { get; set; }
        public string NotesForMother { get; set; }
        public string Address { get; set; }
        public string TypeOfAppointmentStore { get; set; }
        public string TypeOfAppointmentReadable { get; set; }

        // We are only showing the mother a prompt 15 minutes before the time of the appointment and up to the time of the appointment, but these
        // properties store whether the prompt should show for the unit ('BloodPressureAndUrinalysisRecordingPromptEnabled') and
        // if we want to should the prompt because it is currently 15 minutes until the appointment and we're not past the appointment time ('ShowBloodPressureAndUrinalysisRecordingPrompt')
        public bool ShowBloodPressureAndUrinalysisRecordingPrompt
        {
            get
            {
                // Open window is [start - 15 min, start); e.g. for 10:00 UTC it shows from 09:45
                // until just before 10:00. Cancellation is not checked here.
                return BloodPressureAndUrinalysisRecordingPromptEnabled && (DateTime.UtcNow >= DatetimeUtc.AddMinutes(-15) && DateTime.UtcNow < DatetimeUtc);
            }
        }

        public string BloodPressureUrinalysisPromptWaitingText { get {
                // At or past the start time the closed-window message is shown.
                if (DateTime.UtcNow >= DatetimeUtc) return "You can no longer submit blood pressure and urinalysis recordings for this appointment.";
                return "Click here 15 minutes before your appointment starts to submit your blood pressure and urinalysis recordings.";
            } }

        /// <summary>
        /// Compares the raw status string, so it matches StatusEnum == Cancelled.
        /// </summary>
        public bool IsCancelled { get { return this.Status == "Cancelled"; } }

        public AppointmentModel() { }
        /// <summary>
        /// Blank, null or whitespace notes, location, address and reason become DefaultValue; the
        /// appointment type strings are kept as given.
        /// </summary>
        public AppointmentModel(Guid? noteSessionID, DateTime datetimeUtc, string datetimeLocalISO, string location, string reason, string notesForMother, string address, string status, string typeOfAppointmentStore, string typeOfAppointmentReadable, bool bloodPressureAndUrinalysisRecordingPromptEnabled, bool timeUnknown) :
            base(noteSessionID, datetimeUtc, datetimeLocalISO, status, bloodPressureAndUrinalysisRecordingPromptEnabled, timeUnknown)
        {
            NotesForMother = string.IsNullOrWhiteSpace(notesForMother) ? DefaultValue : notesForMother;
            Location = string.IsNullOrWhiteSpace(location) ? DefaultValue : location;
            Address = string.IsNullOrWhiteSpace(address) ? DefaultValue : address;
            Reason = string.IsNullOrWhiteSpace(reason) ? DefaultValue : reason;
            TypeOfAppointmentStore = typeOfAppointmentStore;
            TypeOfAppointmentReadable = typeOfAppointmentReadable;
            BloodPressureAndUrinalysisRecordingPromptEnabled = bloodPressureAndUrinalysisRecordingPromptEnabled;
        }
    }
}
