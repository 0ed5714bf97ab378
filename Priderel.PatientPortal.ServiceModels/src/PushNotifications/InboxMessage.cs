/*
 * Holds shared display constants for inbox messages and the InboxMessage record itself. The record
 * carries both the raw ReceivedOn time and a separate preformatted ReceivedOnDisplay string.
 */
using Priderel.PatientPortal.ServiceModels.BNet;
using Priderel.PatientPortal.ServiceModels.SupportConversation;
using System;

namespace Priderel.PatientPortal.ServiceModels.PushNotifications
{
    public static class InboxHelper
    {
        /// <summary>
        /// https://docs.microsoft.com/en-us/dotnet/standard/base-types/custom-date-and-time-format-strings
        /// </summary>
        public static string MessageDateFormat { get; } = "dd MMM HH:mm";

        /// <summary>
        /// Getter-only with an initialiser, so the value cannot be reassigned after type
        /// initialisation.
        /// </summary>
        public static string DefaultTitle { get; } = "Notification Reminder";

        
    } 


    public class InboxMessage
    {
        public InboxMessage()
        {
        }

        public long Id { get; set; }

        public Guid UserId { get; set; }

        public string Title { get; set; }

        public MessageType Type { get; set; }

        public string Content { get; set; }

        public DateTime ReceivedOn { get; set; }

        /// <summary>
        /// Nothing in this class derives this from ReceivedOn, so it stays null until assigned.
        /// </summary>
        public string ReceivedOnDisplay { get; set; }

        public bool IsRead { get; set; }
    }
}
