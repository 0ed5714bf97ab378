/*
 * Payload-free Prism event; subscribers react only to its being published.
 */
using Prism.Events;

namespace BadgerNotes.Models.MessageTypes
{
    public class ForceMobileAppReauthenticateMsg : PubSubEvent { }
}
