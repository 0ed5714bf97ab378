/*
 * Code-behind for an invite page; its constructor only loads the XAML layout.
 */
using CommunityToolkit.Maui.Alerts;
using BadgerNotes.Helpers;
using BadgerNotes.Resources.Strings;
using BadgerNotes.ViewModels.FriendsAndFamily;
using Microsoft.Maui.Devices;

namespace BadgerNotes.Views.FriendsAndFamily;

public partial class InviteUserPage : ContentPage
{
	public InviteUserPage()
	{
		// Must run before any named XAML element is accessed.
		InitializeComponent();
    }
}
