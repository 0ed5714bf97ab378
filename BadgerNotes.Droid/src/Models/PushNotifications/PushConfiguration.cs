/*
 * Plain settings holder with five string properties, each holding an identifier or key for
 * configuring a push messaging project.
 */
using System;

namespace BadgerNotes.Droid.Models.PushNotifications
{
    public class PushConfiguration
    {
        public string APIKey { get; set; }

        public string ProjectId { get; set; }

        public string DefaultSenderId { get; set; }

        public string ApplicationId { get; set; }

        public string StorageBucket { get; set; }
    }
}
