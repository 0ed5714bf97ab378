/*
 * Base shape for a push message: a title and its text.
 */
namespace BadgerNotes.Models.PushNotifications
{
    public class PushNotificationMessageBase
    {
        public string MessageText { get; set; }
        public string Title { get; set; }
    }
}
