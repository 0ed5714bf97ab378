using Prism.Events;

namespace BadgerNotes.Models.MessageTypes
{
    /// <summary>
    /// Hides the Care Team page from the menu depending upon the receieved bool
    /// </summary>
    public class HideCareTeamOptionMsg : PubSubEvent<bool> { }
}
