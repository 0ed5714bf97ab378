/*
 * Unknown is the first member, so it is the default of an unset value.
 */
namespace BadgerNotes.Models.PushNotifications;

public enum AppPermission
{
    Unknown,
    Granted,
    NotGranted,
}
