/*
 * Code-behind for a XAML page; its constructor only builds the layout defined in markup.
 */
using BadgerNotes.ViewModels.FriendsAndFamily;

namespace BadgerNotes.Views.FriendsAndFamily;

public partial class ViewInvitePage : ContentPage
{
    public ViewInvitePage()
    {
        InitializeComponent();
    }
}
