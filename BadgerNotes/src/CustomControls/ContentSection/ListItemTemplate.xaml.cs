

/*
 * Lets code create the list item data template that its XAML markup defines.
 */
namespace BadgerNotes.CustomControls.ContentSection;

public partial class ListItemTemplate : DataTemplate
{
    public ListItemTemplate()
    {
        // Builds the template's content from its XAML markup.
        InitializeComponent();
    }
}
