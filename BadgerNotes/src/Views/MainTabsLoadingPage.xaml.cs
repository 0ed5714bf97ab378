/*
 * Page whose layout and content come wholly from its XAML markup.
 */
namespace BadgerNotes.Views
{
    public partial class MainTabsLoadingPage : ContentPage
    {
        public MainTabsLoadingPage()
        {
            InitializeComponent();
        }
    }
}
