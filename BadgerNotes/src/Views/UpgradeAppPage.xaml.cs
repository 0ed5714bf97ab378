/*
 * Code-behind for the upgrade page; it only loads the page's XAML.
 */
namespace BadgerNotes.Views;

public partial class UpgradeAppPage : ContentPage
{
    public UpgradeAppPage()
    {
        InitializeComponent();
    }
}
