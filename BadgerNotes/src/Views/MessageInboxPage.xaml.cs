namespace BadgerNotes.Views;

/// <summary>
/// The messages of the care record passed as "selectedEntityId" (the care plan's bell opens it):
/// unread ones in bold; a tap opens the message and marks it read.
/// </summary>
public partial class MessageInboxPage : ContentPage
{
    public MessageInboxPage()
    {
        InitializeComponent();
    }
}
