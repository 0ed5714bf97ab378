/*
 * Event for a loaded view whose context the caller chooses; the note time string and context
 * entity identifier are optional and default to null.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.Log.Events
{
	public class ViewLoadedEvent : BaseEvent
	{
		public Guid? ContextEntityId { get; set; }
		public string NoteDateTime { get; set; }

		public ViewLoadedEvent(EventContext eventContext, string noteDateTime = null, Guid? contextEntityId = null) : base(eventContext)
		{
			ContextEntityId = contextEntityId;
			NoteDateTime = noteDateTime;
		}
	}
}
