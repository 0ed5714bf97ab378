using Mopups.Pages;

namespace BadgerNotes.Views.Popups;

/// <summary>
/// A custom Mopups page which appears when user attempts to create an account that already exists
/// Options for the user are; "Close" the popup or "Redirect" to the appropriate login screen
/// </summary>
public partial class AccountExistsPopup : PopupPage
{
    public AccountExistsPopup()
    {
        // No BindingContext is set here; the caller supplies CloseCommand and RedirectCommand.
        InitializeComponent();
    }
}
