/*
 * Defines two notification records, each with a named List subclass. One schedules a message for
 * an entity at a UTC send time. The other ties a mother's entity to a support conversation type
 * and the latest review-and-discussion time. The list classes add nothing beyond naming the
 * collection type.
 */
using System;
using Priderel.PatientPortal.ServiceModels.BNet;
using System.Collections.Generic;
using Priderel.PatientPortal.ServiceModels.SupportConversation;

namespace Priderel.PatientPortal.ServiceModels.PushNotifications
{
    /// <summary>
    /// Has only an empty constructor, so it behaves exactly like
    /// List&lt;ScheduledPushNotification&gt; and starts empty.
    /// </summary>
    public class ScheduledPushNotifications : List<ScheduledPushNotification>
    {
        public ScheduledPushNotifications() : base()
        {
        }
    }

    public class ScheduledPushNotification
    {
        public ScheduledPushNotification()
        {
        }

        /// <summary>
        /// Stores the arguments as given, with no null or empty check on the message. DateTime.Kind
        /// is not checked against the UTC in the property name.
        /// </summary>
        public ScheduledPushNotification(Guid entityId, EntityType entityType, string message, DateTime scheduledSendDateUTC)
        {
            EntityId = entityId;
            EntityType = entityType;
            Message = message;
            ScheduledSendDateUTC = scheduledSendDateUTC;
        }

        public Guid EntityId { get; set; }

        public EntityType EntityType { get; set; }

        public string Message { get; set; }

        public DateTime ScheduledSendDateUTC { get; set; }

    }

    public class SupportConversationPushNotifications : List<SupportConversationPushNotification>
    {
        public SupportConversationPushNotifications() : base()
        {
        }
    }

    public class SupportConversationPushNotification
    {
        public SupportConversationPushNotification()
        {
        }

        /// <summary>
        /// Copies the arguments with no checks. The parameterless constructor leaves MotherEntityId
        /// as Guid.Empty and the time as DateTime.MinValue.
        /// </summary>
        public SupportConversationPushNotification(Guid motherEntityId, SupportConversationType conversationType, DateTime latestDateTimeReviewAndDiscussion)
        {
            MotherEntityId = motherEntityId;
            ConversationType = conversationType;
            LatestDateTimeReviewAndDiscussion = latestDateTimeReviewAndDiscussion;
        }

        public Guid MotherEntityId { get; set; }
        public SupportConversationType ConversationType { get; set; }
        public DateTime LatestDateTimeReviewAndDiscussion { get; set; }
    }
}
