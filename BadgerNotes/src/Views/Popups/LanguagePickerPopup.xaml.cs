/*
 * Defines a Mopups popup page whose constructor only loads its XAML-declared content.
 */
using Mopups.Pages;

namespace BadgerNotes.Views.Popups;

public partial class LanguagePickerPopup : PopupPage
{
	public LanguagePickerPopup()
	{
		InitializeComponent();
	}
}
