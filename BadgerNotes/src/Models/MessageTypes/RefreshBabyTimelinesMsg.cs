/*
 * Prism event with no payload; subscribers act solely on its publication.
 */
using Prism.Events;

namespace BadgerNotes.Models.MessageTypes
{
    public class RefreshBabyTimelinesMsg : PubSubEvent { }
}
