/*
 * Builds this content view from its XAML markup, compiled at build time, when constructed.
 */
namespace BadgerNotes.CustomControls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LeafletsView : ContentView
{
    public LeafletsView()
    {
        // Named XAML elements stay null until this call creates them.
        InitializeComponent();
    }
}
