using System;
using Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup;

namespace Priderel.PatientPortal.ServiceModels.HealthRecording
{
	/// <summary>
	/// Home blood-pressure entry, with the hours during which the unit monitors readings.
	/// </summary>
	public class HypertensiveBloodPressureRecording : DIGViewerBase
	{
		public DateTime? NoteDateTimeUtc { get; set; }

		public string NoteCreatedOnUtcUrlSafe { get; set; }

		/// <summary>
		///     This is only used in the performance grid
		/// </summary>
		public string NoteCreatedOnLocalReadable
		{
			get
			{
				// A null note time gives null here, not an empty string.
				if (!NoteDateTimeUtc.HasValue)
				{
					return null;
				}

				// Converts to the server's local zone, so the text depends on where the code runs.
				var noteCreatedOnLocal = NoteDateTimeUtc.Value.ToLocalTime();

				return noteCreatedOnLocal.ToString("dd MMM yy 'at' HH:mm");
			}
		}

		public TimeSpan AvailableFromTimeLocal { get; set; }

		public TimeSpan AvailableToTimeLocal { get; set; }

		/// <summary>
		/// The range is inclusive at both ends. When the start is later than the end, as in a span
		/// across midnight, this always returns false.
		/// </summary>
		public static bool IsWithinUnitMonitoringHours(TimeSpan availableFromTimeLocal, TimeSpan availableToTimeLocal)
		{
			// DateTime.Now is already local, so ToLocalTime leaves the value unchanged.
			var nowLocal = DateTime.Now.ToLocalTime();
			return nowLocal.TimeOfDay >= availableFromTimeLocal && nowLocal.TimeOfDay <= availableToTimeLocal;
		}

		protected HypertensiveBloodPressureRecording()
		{
		}

		public HypertensiveBloodPressureRecording(
			Guid entityId,
			string title,
			DataItemGroupViewModel digViewModel,
			bool isEditable,
			DateTime? noteDateTimeUtc,
			TimeSpan availableFromTimeLocal,
			TimeSpan availableToTimeLocal,
			string nullDigViewModelReason = null
		)
			: base(entityId, title, digViewModel, isEditable, nullDigViewModelReason)
		{
			NoteDateTimeUtc = noteDateTimeUtc;
			AvailableFromTimeLocal = availableFromTimeLocal;
			AvailableToTimeLocal = availableToTimeLocal;
			// Must run after NoteDateTimeUtc is set, or the URL-safe value would stay null.
			SetNoteCreatedOnUtcUrlSafe();
		}

		/// <summary>
		///     It may be that we're unable to divulge the data to the APP, in which case
		///     the HospitalId and EntityId are available, but the DIG fields entity brief has not.
		///     In this case we can still ascertain an edit link, and we can show the notes are available.
		/// </summary>
		public HypertensiveBloodPressureRecording(
			Guid entityId,
			string errorReason
		) : base(
			entityId,
			true,
			errorReason
		)
		{
			// The data is not stored here since it won't be needed again
			// and could become stale; it should usually be polled live.
		}

		private void SetNoteCreatedOnUtcUrlSafe()
		{
			// Example: 2024-03-05 14:07:09 becomes "20240305T140709", which has no characters that
			// need URL escaping.
			NoteCreatedOnUtcUrlSafe = NoteDateTimeUtc.HasValue
				? NoteDateTimeUtc.Value.ToString("yyyyMMddTHHmmss")
				: null;
		}
	}
}
