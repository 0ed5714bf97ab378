/*
 * Bundles a list of inbox messages with a flag saying whether loading them succeeded; the
 * constructor sets both.
 */
using BadgerNotes.Data.Models.Dal;
using System.Collections.Generic;

namespace BadgerNotes.Models.MessageInbox
{
    public class MessageInboxResult
    {
        public List<Message> Inbox { get; set; }
        public bool IsSuccess { get; set; }

        public MessageInboxResult(List<Message> inbox, bool isSuccess)
        {
            Inbox = inbox;
            IsSuccess = isSuccess;
        }
    }
}
