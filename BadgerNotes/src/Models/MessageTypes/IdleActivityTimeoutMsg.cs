/*
 * Prism event without payload; publishing it is the whole signal.
 */
using Prism.Events;

namespace BadgerNotes.Models.MessageTypes
{
    public class IdleActivityTimeoutMsg : PubSubEvent { }
}
