using Prism.Events;

namespace BadgerNotes.Models.MessageTypes
{
    /// <summary>
    /// This message deals with the selected entity stream descriptor such as the system
    /// switching from displaying selected entity pregnancy to selected entity baby
    /// Any pages that also need to update based on this message, such as messages, will suscribe to it
    /// </summary>
    public class SelectedEntityChangedMsg : PubSubEvent<string>
    {
    }
}
