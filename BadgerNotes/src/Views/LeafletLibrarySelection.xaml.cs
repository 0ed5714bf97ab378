/*
 * Code-behind whose constructor only loads the view's XAML-defined components.
 */
namespace BadgerNotes.Views;

public partial class LeafletLibrarySelection
{
    public LeafletLibrarySelection()
    {
        InitializeComponent();
    }
}
