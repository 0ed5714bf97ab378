/*
 * Page for entering a code; it puts keyboard focus on its code field once that field loads.
 */
namespace BadgerNotes.Views.Auth;

public partial class VerifyNumberPage : ContentPage
{
	public VerifyNumberPage()
	{
		InitializeComponent();
	}

    async void CodeEntry_OnLoaded(object sender, EventArgs e)
    {
		// Runs from the field's Loaded event, so the entry already exists when the helper gets it.
		await Priderel.Shared.Mobile.Framework.Helpers.EntryHelpers.SetFocusOnViewAppearing(CodeEntry);
	}
}
