namespace BadgerNotes.Views.Auth;

/// <summary>
/// What went wrong with NHS login, with the ways on (try again, close); NhsLoginErrorPageViewModel
/// is its BindingContext.
/// </summary>
public partial class NhsLoginErrorPage : ContentPage
{
    public NhsLoginErrorPage()
    {
        InitializeComponent();
    }
}
