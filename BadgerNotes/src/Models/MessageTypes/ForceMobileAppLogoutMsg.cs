using Prism.Events;

namespace BadgerNotes.Models.MessageTypes
{
    /// <summary>
    /// Causes the person to immediately be logged out - effectively
    /// navigating them to the log in screen and purges device from system
    /// </summary>
    public class ForceMobileAppLogoutMsg : PubSubEvent { }
}
