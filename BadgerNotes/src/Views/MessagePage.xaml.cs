/*
 * Defines a MAUI content page whose constructor only loads the layout declared in its XAML.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui.Controls.Xaml.Diagnostics;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using Microsoft.Maui.Platform;

namespace BadgerNotes.Views
{
    public partial class MessagePage : ContentPage
    {
        public MessagePage()
        {
            // Builds the page's controls from its XAML; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
