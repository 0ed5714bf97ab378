/*
 * Code-behind for a page whose constructor only loads its XAML-declared layout.
 */
namespace BadgerNotes.Views;

public partial class DeleteAccountPage : ContentPage
{
	public DeleteAccountPage()
	{
		InitializeComponent();	
	}
}
