namespace BadgerNotes.Views;

/// <summary>
/// The glossary tab of the library: its terms grouped by first letter, searchable and in the
/// chosen language; a tap shows the term. LibraryPage binds it to a GlossaryViewModel.
/// </summary>
public partial class Glossary : ContentView
{
    public Glossary()
    {
        InitializeComponent();
    }
}
