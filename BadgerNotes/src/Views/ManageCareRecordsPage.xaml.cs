/*
 * Page code-behind whose constructor only loads the components declared in its markup.
 */
namespace BadgerNotes.Views;

public partial class ManageCareRecordsPage
{
    public ManageCareRecordsPage()
    {
        InitializeComponent();
    }
}
