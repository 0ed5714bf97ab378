/*
 * Page code-behind whose constructor only builds the interface declared in its XAML.
 */
namespace BadgerNotes.Views;

public partial class TutorialVideoPage : ContentPage
{
    public TutorialVideoPage()
    {
        InitializeComponent();
    }
}
