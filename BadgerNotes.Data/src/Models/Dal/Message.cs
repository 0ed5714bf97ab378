/*
 * An inbox message row that adds a sqlite-net primary key Id and an Icon to the fields inherited
 * from InboxMessage.
 */
using BadgerNotes.Data.Models.Interfaces;
using Priderel.PatientPortal.ServiceModels.PushNotifications;
using SQLite;

namespace BadgerNotes.Data.Models.Dal;

public class Message : InboxMessage, IMessage
{
    [PrimaryKey]
    public long Id { get; set; }

    public string Icon { get; set; }

    #region InboxMessage

    //Flattens the interface and model properties
    Guid IMessage.UserId
    {
        // Writing through IMessage changes the same inherited UserId that InboxMessage callers
        // see, and the other IMessage members below follow the same pattern, so both views share
        // one stored value.
        get => UserId;
        set => UserId = value;
    }

    MessageType IMessage.Type
    {
        get => Type;
        set => Type = value;
    }

    string IMessage.Content
    {
        get => Content;
        set => Content = value;
    }

    DateTime IMessage.ReceivedOn
    {
        get => ReceivedOn;
        set => ReceivedOn = value;
    }

    string IMessage.ReceivedOnDisplay
    {
        get => ReceivedOnDisplay;
        set => ReceivedOnDisplay = value;
    }

    bool IMessage.IsRead
    {
        set => IsRead = value;
        get => IsRead;
    }

    #endregion
}
