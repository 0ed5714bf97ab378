/*
 * Page code-behind whose constructor only builds the controls declared in its XAML markup.
 */
namespace BadgerNotes.Views;

public partial class ReportsOfSameTypePage
{
    public ReportsOfSameTypePage()
    {
        InitializeComponent();
    }
}
