/*
 * Code-behind for a MAUI page whose content comes entirely from its compiled XAML.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace BadgerNotes.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComingSoonPage : ContentPage
    {
        public ComingSoonPage()
        {
            // Builds the controls declared in XAML; they don't exist until this runs.
            InitializeComponent();
        }
    }
}
