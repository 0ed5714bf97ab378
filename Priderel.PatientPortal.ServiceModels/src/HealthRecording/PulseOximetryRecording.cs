/*
 * A pulse oximetry recording built on DIGViewerBase that adds a UTC note time and two strings
 * derived from it.
 */
using Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup;
using System;

namespace Priderel.PatientPortal.ServiceModels.HealthRecording
{
    public class PulseOximetryRecording : DIGViewerBase
    {
    	public DateTime? NoteDateTimeUtc { get; set; }

		public string NoteCreatedOnUtcUrlSafe { get; set; }

		public string NoteCreatedOnLocalReadable
		{
			get
			{
				// Converts the time to the running process's local zone and formats it as day,
				// short month and two-digit year, then "at", then 24-hour time; it is null when no
				// time is set.
				return NoteDateTimeUtc?.ToLocalTime().ToString("dd MMM yy 'at' HH:mm");
			}
		}


		protected PulseOximetryRecording()
			: base()
        {

        }

        public PulseOximetryRecording(Guid entityId, string title, DataItemGroupViewModel digViewModel, bool isEditable, DateTime? noteDateTimeUtc, string nullDigViewModelReason = null)
            : base(entityId, title, digViewModel, isEditable, nullDigViewModelReason)
		{
            NoteDateTimeUtc = noteDateTimeUtc;

            SetNoteCreatedOnUtcUrlSafe();
        }

        public PulseOximetryRecording(Guid entityId, string errorReason) : base(entityId, true, errorReason)
        { }

        private void SetNoteCreatedOnUtcUrlSafe()
        {
            // Uses yyyyMMddTHHmmss with no separators so the value can sit in a URL. Only the main
            // constructor sets it, so later changes to NoteDateTimeUtc leave it stale.
            NoteCreatedOnUtcUrlSafe = NoteDateTimeUtc == null ? null : NoteDateTimeUtc.Value.ToString("yyyyMMddTHHmmss");
        }
    }
}
