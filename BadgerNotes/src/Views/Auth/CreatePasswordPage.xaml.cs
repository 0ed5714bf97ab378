/*
 * Code-behind that focuses the password entry when it loads, then moves focus to the retype entry
 * once the first entry's input completes.
 */
using Priderel.Shared.Mobile.Framework.Helpers;

namespace BadgerNotes.Views.Auth;

public partial class CreatePasswordPage : ContentPage
{
    public CreatePasswordPage()
    {
        InitializeComponent();
    }

    async void PasswordEntry_OnLoaded(object sender, EventArgs e)
    {
        await EntryHelpers.SetFocusOnViewAppearing(PasswordEntry);
    }

    void PasswordEntry_Completed(object sender, EventArgs e)
    {
        RetypePasswordEntry.Focus();
    }
}
