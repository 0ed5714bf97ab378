/*
 * MAUI page whose layout is declared in its paired XAML.
 */
using Microsoft.Maui.Controls;

namespace BadgerNotes.Views
{
    public partial class EventDetailPage : ContentPage
    {
        public EventDetailPage()
        {
            // Builds the XAML-declared controls for this page.
            InitializeComponent();
        }
    }
}
