/*
 * A MAUI content page whose constructor only loads its XAML-declared layout.
 */
namespace BadgerNotes.Views.Auth;

public partial class DemographicDriftCheckPage : global::Microsoft.Maui.Controls.ContentPage
{
    public DemographicDriftCheckPage()
    {
        // Builds the controls declared in the page's XAML markup.
        InitializeComponent();
    }
}
