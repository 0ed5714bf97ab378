/*
 * Event for a viewed mother timeline entry, identified by entry number and a UTC start and end,
 * with its context fixed to MotherTimelineEntryViewed.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.Log.Events
{
	public class MotherTimelineEntryViewEvent : BaseEvent
	{
		public int EntryNumberKey { get; set; }
		public DateTime StartDateUtc { get; set; }
		public DateTime EndDateUtc { get; set; }
		public string EventType { get; set; }


		public MotherTimelineEntryViewEvent() { }

		/// <summary>
		/// The obsolete form leaves EventType null; the four-argument constructor below also
		/// records it.
		/// </summary>
		[Obsolete]
		public MotherTimelineEntryViewEvent(int entryNumberKey, DateTime startDateUtc, DateTime endDateUtc) : base(EventContext.MotherTimelineEntryViewed)
		{
			EntryNumberKey = entryNumberKey;
			StartDateUtc = startDateUtc;
			EndDateUtc = endDateUtc;
		}

		public MotherTimelineEntryViewEvent(string eventType, int entryNumberKey, DateTime startDateUtc, DateTime endDateUtc) : base(EventContext.MotherTimelineEntryViewed)
		{
			EntryNumberKey = entryNumberKey;
			StartDateUtc = startDateUtc;
			EndDateUtc = endDateUtc;
			EventType = eventType;
		}
	}
}
