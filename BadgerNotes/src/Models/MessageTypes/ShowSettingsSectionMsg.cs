using Prism.Events;

namespace BadgerNotes.Models.MessageTypes
{
    /// <summary>
    /// This message indicates that the settings page should go to or open a 
    /// specific section, such as My Gidgits
    /// </summary>
    public class ShowSettingsSectionMsg : PubSubEvent<string> { }
}
