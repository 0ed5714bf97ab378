/*
 * Code-behind for the subheader data template, loading its XAML on construction.
 */
namespace BadgerNotes.CustomControls.ContentSection;

public partial class SubheaderTemplate : DataTemplate
{
	public SubheaderTemplate()
	{
		InitializeComponent();
	}
}
