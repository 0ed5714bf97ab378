/*
 * Code-behind for a XAML content page whose constructor only loads its markup.
 */
using BadgerNotes.ViewModels.FriendsAndFamily;

namespace BadgerNotes.Views.FriendsAndFamily;

public partial class ViewRegisteredUserPage : ContentPage
{
	public ViewRegisteredUserPage()
	{
		// Builds the controls declared in the XAML; named elements stay null until this runs.
		InitializeComponent();
	}
}
