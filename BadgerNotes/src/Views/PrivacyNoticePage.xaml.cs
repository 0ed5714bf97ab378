/*
 * Code-behind that only loads the privacy notice page's XAML layout.
 */
namespace BadgerNotes.Views;

public partial class PrivacyNoticePage : ContentPage
{
    public PrivacyNoticePage()
    {
        InitializeComponent();
    }
}
