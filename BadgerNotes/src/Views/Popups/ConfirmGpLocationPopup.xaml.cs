/*
 * Mopups popup page whose content is defined in its paired XAML.
 */
namespace BadgerNotes.Views.Popups;

public partial class ConfirmGpLocationPopup : Mopups.Pages.PopupPage
{
	public ConfirmGpLocationPopup()
	{
		// Builds the XAML content; named elements stay null until this runs.
		InitializeComponent();
	}
}
