/*
 * Page whose constructor loads the interface declared in its XAML markup.
 */
using BadgerNotes.ViewModels;

namespace BadgerNotes.Views;

public partial class FeedbackListPage : ContentPage
{
    public FeedbackListPage()
    {
        InitializeComponent();
    }
}
