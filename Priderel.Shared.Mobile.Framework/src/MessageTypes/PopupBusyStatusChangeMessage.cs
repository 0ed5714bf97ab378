using Prism.Events;

namespace Priderel.Shared.Mobile.Framework.MessageTypes
{
    /// <summary>
    /// Published with a status line for the long-running-process popup to show.
    /// </summary>
    public class PopupBusyStatusChangeMessage : PubSubEvent<string>
    {
    }
}
