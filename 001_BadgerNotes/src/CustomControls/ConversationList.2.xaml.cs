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
    /// A collection/list of conversations stored as BindableProperties to enable the custom control to respond to changes
    /// in the data, such as refreshing the grid or updating unread counts.
    /// </summary>
    public static readonly BindableProperty ConversationsProperty =
        BindableProperty.Create(nameof(Conversations),
                                typeof(GroupedObservableCollection<int, Models.Conversation.ConversationItemModel>),
                                typeof(ConversationList),
                                defaultValue: null,
                                BindingMode.TwoWay);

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
