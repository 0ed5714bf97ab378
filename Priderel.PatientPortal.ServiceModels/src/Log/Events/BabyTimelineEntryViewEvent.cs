/*
 * Event recording that a baby timeline entry was viewed; both argument-taking constructors fix the
 * context to BabyTimelineEntryViewed.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.Log.Events
{
	public class BabyTimelineEntryViewEvent : BaseEvent
	{
		public Guid BabyEntityId { get; set; }
		public int EntryNumberKey { get; set; }
		public string EntryNumberDisplay { get; set; }
		public string EventType { get; set; }


		/// <summary>
		/// The public parameterless form leaves Context at its default value.
		/// </summary>
		public BabyTimelineEntryViewEvent() { }

		/// <summary>
		/// Marked obsolete; it leaves EventType null, whereas the four-argument form below also
		/// records it.
		/// </summary>
		[Obsolete]
		public BabyTimelineEntryViewEvent(Guid babyEntityId, int entryNumberKey, string entryNumberDisplay) : base(EventContext.BabyTimelineEntryViewed)
		{
			BabyEntityId = babyEntityId;
			EntryNumberKey = entryNumberKey;
			EntryNumberDisplay = entryNumberDisplay;
		}

		public BabyTimelineEntryViewEvent(string eventType, Guid babyEntityId, int entryNumberKey, string entryNumberDisplay) : base(EventContext.BabyTimelineEntryViewed)
		{
			EventType = eventType;
			BabyEntityId = babyEntityId;
			EntryNumberKey = entryNumberKey;
			EntryNumberDisplay = entryNumberDisplay;
		}

	}
}
