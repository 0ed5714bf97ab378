/*
 * Code-behind for a MAUI page that only loads its XAML-defined layout.
 */
using Priderel.Shared.Mobile.Framework.CustomControls;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using BadgerNotes.ViewModels.Auth;

namespace BadgerNotes.Views.Auth;

public partial class NhsLoginChangeDetailsPage : ContentPage
{
    public NhsLoginChangeDetailsPage()
    {
        // Builds the XAML-declared controls, so it must run before any of them are used.
        InitializeComponent();
    }
}
