/*
 * Chooses a data template for each generic content section. Subheaders, paragraphs and list items
 * each map to their own template property set from XAML. A null item throws ArgumentNullException.
 */
using Priderel.PatientPortal.ServiceModels.GenericContent;

namespace BadgerNotes.CustomControls.ContentSection;

public class SectionSelector : DataTemplateSelector
{
	public DataTemplate SubheaderTemplate { get; set; }

	public DataTemplate ListItemTemplate { get; set; }

	public DataTemplate ParagraphTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
		if (item == null)
		{
			throw new ArgumentNullException(nameof(item), "Item in template selector cannot be null.");
		}

		if (item is Subheader)
		{
			return SubheaderTemplate;
		}
		else if (item is Paragraph)
		{
			return ParagraphTemplate;
		}
		else if (item is ListItems)
        {
			return ListItemTemplate;
        }

		// Any other section type also throws ArgumentNullException, the same exception type as a
		// null item.
		throw new ArgumentNullException(nameof(item), "Content section type is not supported.");
	}
}
