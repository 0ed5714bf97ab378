using System.Windows.Input;

namespace BadgerNotes.CustomControls;

/// <summary>
/// A custom control for displaying a list of conversations. Inherits from ContentView.
/// </summary>
/// <remarks>Use ConversationListViewModel to pass conversation items</remarks>
public partial class ConversationList
{
    #region Static Properties

    /// <summary>
    /// A command that is executed when a conversation item is tapped.
    /// </summary>
    /// <remarks>Use ConversationListViewModel to pass command</remarks>
    public static readonly BindableProperty SelectCommandProperty =
        BindableProperty.Create(nameof(SelectCommand),
                                typeof(ICommand),
                                typeof(ConversationList));

    #endregion
}
