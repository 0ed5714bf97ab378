/*
 * A MAUI content page whose constructor only loads its XAML-declared layout.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace BadgerNotes.Views.Settings
{
    public partial class ThemeChangePage : ContentPage
    {
        public ThemeChangePage()
        {
            InitializeComponent();
        }
    }
}
