/*
 * Defines a resource dictionary whose contents come from its paired XAML.
 */
namespace BadgerNotes.Themes;

public partial class BaseTheme : ResourceDictionary
{
    public BaseTheme()
    {
        // Loads the XAML-declared resources; without this call the dictionary stays empty.
        InitializeComponent();
    }
}
