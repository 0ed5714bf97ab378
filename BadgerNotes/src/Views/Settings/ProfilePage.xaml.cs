namespace BadgerNotes.Views.Settings;

/// <summary>
/// The user's own details (name, e-mail, mobile), edited in a form; bound to a ProfilePageViewModel.
/// </summary>
public partial class ProfilePage : ContentPage
{
	public ProfilePage()
	{
		InitializeComponent();
	}
}
