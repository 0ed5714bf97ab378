/*
 * Code-behind for a view whose XAML is compiled at build time.
 */
namespace BadgerNotes.Views.Popups;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class HealthRecordingPopup
{
    public HealthRecordingPopup()
    {
        // Creates the XAML-declared controls before any use.
        InitializeComponent();
    }
}
