/*
 * Code-behind for a page whose constructor only builds its layout from XAML.
 */
namespace BadgerNotes.Views.Auth;

public partial class IdentityProviderSelectionPage : ContentPage
{
    public IdentityProviderSelectionPage()
    {
        // Named controls from the XAML are unset until this call runs.
        InitializeComponent();
    }
}
