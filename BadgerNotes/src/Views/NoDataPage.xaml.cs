/*
 * Page whose content and behavior come entirely from its XAML markup.
 */
namespace BadgerNotes.Views
{
    public partial class NoDataPage : ContentPage
    {
        public NoDataPage()
        {
            // Builds the XAML-declared controls; named elements are null before this.
            InitializeComponent();
        }
    }
}
