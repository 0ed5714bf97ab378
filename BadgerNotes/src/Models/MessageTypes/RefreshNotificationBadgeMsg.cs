using Prism.Events;

namespace BadgerNotes.Models.MessageTypes
{
    /// <summary>
    /// Message to tell indicate to the timeline and knibble notification/events badges
    /// to refresh their counts and display
    /// </summary>
    public class RefreshNotificationBadgeMsg : PubSubEvent
    {
    }
}
