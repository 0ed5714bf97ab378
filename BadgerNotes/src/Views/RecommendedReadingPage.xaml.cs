/*
 * Code-behind for a MAUI content page that only builds its XAML-declared layout.
 */
using BadgerNotes.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;

namespace BadgerNotes.Views;

public partial class RecommendedReadingPage : ContentPage
{
    public RecommendedReadingPage()
    {
        // Creates the XAML-defined controls, so named elements exist only after this call.
        InitializeComponent();
    }
}
