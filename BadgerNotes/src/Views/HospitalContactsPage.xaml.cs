/*
 * Code-behind for a MAUI content page; its constructor only builds the XAML-declared controls.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
namespace BadgerNotes.Views
{
    public partial class HospitalContactsPage : ContentPage
    {
        public HospitalContactsPage()
        {
            InitializeComponent();
        }
    }
}
