/*
 * Content view whose constructor only loads its XAML-defined layout.
 */
using BadgerNotes.Resources.Strings;
using Syncfusion.Maui.Buttons;

namespace BadgerNotes.Views.Auth
{
    public partial class ForgotPin : ContentView
    {
        public ForgotPin()
        {
            InitializeComponent();
        }
    }
}
