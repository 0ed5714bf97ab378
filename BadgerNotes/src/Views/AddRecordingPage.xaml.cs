/*
 * Content page whose constructor only loads the layout declared in its XAML.
 */
using System.CodeDom.Compiler;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;

namespace BadgerNotes.Views
{
    public partial class AddRecordingPage : ContentPage
    {
        public AddRecordingPage()
        {
            // Must run before any control named in the XAML is used.
            InitializeComponent();
        }
    }
}
