/*
 * Holds one appointment's time and status. The full constructor builds the display strings from
 * the local ISO text and maps the status text to AppointmentStatus. The UTC time drives the
 * URL-safe form and the recording check, while the readable strings come only from the local
 * value.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.Appointments
{
    public class AppointmentBaseModel
    {
        public Guid? NoteSessionID { get; set; }
        public DateTime DatetimeUtc { get; set; }
        /// <summary>
        /// Gives fifteen characters: 24-hour time, a literal T between date and time, and no zone
        /// marker, like Configuration.DatetimeMaskUrlSafeLocal.
        /// </summary>
        public string DatetimeUtcUrlSafe { get { return DatetimeUtc.ToString("yyyyMMddTHHmmss"); } }
        public string DatetimeISO { get; set; }
        public string DateReadable { get; set; }
        public string TimeReadable { get; set; }
        public string DatetimeReadable { get; set; }
        public string Status { get; set; }
        public AppointmentStatus StatusEnum { get; set; }

        public bool BloodPressureAndUrinalysisRecordingPromptEnabled { get; set; }
        /// <summary>
        /// True only while prompting is enabled, the UTC time is still ahead and the status is not
        /// Cancelled, so an Unknown status still counts.
        /// </summary>
        public bool ShowBloodPressureAndUrinalysisRecordingNeeded { get { return BloodPressureAndUrinalysisRecordingPromptEnabled && DateTime.UtcNow < DatetimeUtc && StatusEnum != AppointmentStatus.Cancelled; } }

        public bool TimeUnknown { get; set; }

        public AppointmentBaseModel() { }

        public AppointmentBaseModel(Guid? noteSessionID, DateTime datetimeUtc, string datetimeLocalISO, string status, bool bpAndUrinalysisRecordingPormptEnabled, bool timeUnknown)
        {
            NoteSessionID = noteSessionID;
            DatetimeISO = datetimeLocalISO;
            DatetimeUtc = datetimeUtc;
            // DateTime.Parse throws on null or unparseable text and runs again for each readable
            // field; an unknown time keeps the date and appends " Time Unknown".
            DatetimeReadable = (timeUnknown) == false ? 
                DateTime.Parse(datetimeLocalISO).ToString("dd/MM/yyyy HH:mm") : 
                DateTime.Parse(datetimeLocalISO).ToString("dd/MM/yyyy") + " Time Unknown";
            DateReadable = DateTime.Parse(datetimeLocalISO).Date.ToString("dd MMMM yyyy");
            // Uses a twelve-hour clock with an AM/PM marker, unlike the 24-hour DatetimeReadable.
            TimeReadable = (timeUnknown == false) ? 
                DateTime.Parse(datetimeLocalISO).ToString("hh:mm tt") : 
                "Time Unknown";
            TimeUnknown = timeUnknown;
            Status = status;
            BloodPressureAndUrinalysisRecordingPromptEnabled = bpAndUrinalysisRecordingPormptEnabled;

            // Matching is exact and case-sensitive, so any other text, null included, gives
            // Unknown.
            if (status == "Booked")
            {
                StatusEnum = AppointmentStatus.Booked;
                return;
            }
            if (status == "Cancelled")
            {
                StatusEnum = AppointmentStatus.Cancelled;
                return;
            }
            StatusEnum = AppointmentStatus.Unknown;
        }
    }
}
