/*
 * Payload-free Prism event; subscribers respond whenever it is published.
 */
using Prism.Events;

namespace BadgerNotes.Models.MessageTypes
{
    public class ScrollToTopMsg : PubSubEvent { }
}
