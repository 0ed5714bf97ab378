/*
 * Code-behind for the account-creation page that loads its compiled XAML and moves keyboard focus,
 * first onto the email field and then to the passcode field once email input is completed.
 */
using BadgerNotes.ViewModels.Auth;
using Priderel.Shared.Mobile.Framework.Helpers;
using Prism.Navigation.Xaml;

namespace BadgerNotes.Views.Auth;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CreateAccountPage
{
    public CreateAccountPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Event handler, so it is async void; it awaits the helper that puts focus on the email entry.
    /// </summary>
    private async void FocusEmailAsync(object sender, EventArgs e)
    {
        await EntryHelpers.SetFocusOnViewAppearing(EmailEntry);
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
    }

    /// <summary>
    /// Advances focus to the passcode entry when the user finishes the email field.
    /// </summary>
    private void EmailEntry_Completed(object sender, EventArgs e)
    {
        PasscodeEntry.Focus();
    }
}
