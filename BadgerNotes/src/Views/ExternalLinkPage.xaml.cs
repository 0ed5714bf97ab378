/*
 * Code-behind for a XAML page whose constructor only loads its markup.
 */
using Prism.Navigation;

namespace BadgerNotes.Views
{
    public partial class ExternalLinkPage
    {
        public ExternalLinkPage()
        {
            // Builds the elements declared in the page's XAML.
            InitializeComponent();
        }
    }
}
