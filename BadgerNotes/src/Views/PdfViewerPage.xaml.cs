/*
 * Builds the page by loading the controls declared in its XAML markup.
 */
namespace BadgerNotes.Views;

public partial class PdfViewerPage
{
	public PdfViewerPage()
	{
		// Named controls are unset until this call returns.
		InitializeComponent();
	}
}
