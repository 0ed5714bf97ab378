/*
 * Page whose layout comes entirely from its paired XAML markup.
 */
namespace BadgerNotes.Views;

public partial class CareTeamPage : ContentPage
{
    public CareTeamPage()
    {
        // Must run first; it creates the controls that markup declares.
        InitializeComponent();
    }
}
