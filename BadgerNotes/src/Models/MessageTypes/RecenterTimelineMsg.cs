using Prism.Events;

namespace BadgerNotes.Models.MessageTypes
{
    /// <summary>
    /// Recenters timeline to the current entry
    /// </summary>
    public class RecenterTimelineMsg : PubSubEvent { }
}
