/*
 * A MAUI page with no logic of its own; its layout comes from XAML compiled at build time.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using BadgerNotes.Resources.Strings;

namespace BadgerNotes.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoOpenCareRecordPage : ContentPage
    {
        public NoOpenCareRecordPage()
        {
            // Builds the controls declared in the XAML; without this call the page stays empty.
            InitializeComponent();
        }
    }
}
