/*
 * Popup page whose appearing event runs the base handling first, then calls EnterPin.OnAppearing.
 */
using Mopups.Pages;

namespace BadgerNotes.Views.Auth;

public partial class EnterPinPopup : PopupPage
{
    public EnterPinPopup()
    {
        InitializeComponent();
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        EnterPin.OnAppearing();
    }
}
