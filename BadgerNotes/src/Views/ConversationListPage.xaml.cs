namespace BadgerNotes.Views;

public partial class ConversationListPage : ContentPage
{
    /// <summary>
    /// Compiled bindings expect a ConversationListPageViewModel context, which this class never
    /// sets.
    /// </summary>
    public ConversationListPage()
    {
        InitializeComponent();
    }
}
