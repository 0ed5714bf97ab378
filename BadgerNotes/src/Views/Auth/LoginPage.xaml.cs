/*
 * Builds the login page's XAML controls and moves focus from the email entry to the password
 * entry.
 */
using LocalizationResourceManager.Maui;
using BadgerNotes.ViewModels.Auth;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;

namespace BadgerNotes.Views.Auth;

public partial class LoginPage : ContentPage
{
    public LoginPage() {
        InitializeComponent();
    }

    private void EmailEntry_Completed(object sender, EventArgs e) {
        // Completed fires on the return key, so users reach the password without tapping.
        PasswordEntry.Focus();
    }
}
