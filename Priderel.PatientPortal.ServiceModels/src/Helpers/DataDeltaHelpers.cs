using System;

namespace Priderel.PatientPortal.ServiceModels.Helpers
{
	public static class DataDeltaHelpers
	{
		// Field used as a placeholder to which to revert to in cases where there has been a failed attempted synchronise
		public static DateTime MinDatetime { get { return new DateTime(1900, 1, 1); } }

		/// <summary>
		/// Example: 10:00 becomes 09:00. The one-hour overlap means a record may be fetched twice,
		/// so consumers must tolerate duplicates.
		/// </summary>
		public static DateTime OffsetLastRequestedDatetime(DateTime lastRequestedDt)
		{
			// Timezone issues require this offset to facilitate dates in adjacent time zones
			return lastRequestedDt.AddHours(-1);
		}
	}

}
