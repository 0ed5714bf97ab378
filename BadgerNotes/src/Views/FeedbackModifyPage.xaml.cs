/*
 * Code-behind page whose constructor just builds its compiled XAML layout.
 */
namespace BadgerNotes.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class FeedbackModifyPage : ContentPage
{
    public FeedbackModifyPage()
    {
        InitializeComponent();
    }
}
