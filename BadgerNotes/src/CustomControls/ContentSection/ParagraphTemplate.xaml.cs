/*
 * Code-behind for the paragraph data template; the constructor loads its XAML.
 */
using BadgerNotes.Converters;

namespace BadgerNotes.CustomControls.ContentSection
{
	public partial class ParagraphTemplate : DataTemplate
	{
        public ParagraphTemplate()
        {
            InitializeComponent();
        }
    }
}
