/*
 * Base for log events, holding the event context that subclasses set through the protected
 * constructor.
 */
namespace Priderel.PatientPortal.ServiceModels.Log.Events
{
	public class BaseEvent
	{
		public EventContext Context { get; set; }
		
		protected BaseEvent() { }

		protected BaseEvent(EventContext context)
		{
			Context = context;
		}
	}
}
