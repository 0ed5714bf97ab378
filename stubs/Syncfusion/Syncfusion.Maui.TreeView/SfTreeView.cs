// Stand-in for Syncfusion.Maui.TreeView: SfTreeView makes a TreeViewNode for each item of ItemsSource and
// shows the visible nodes (roots, and children of expanded nodes) in a scrolling stack, one row per node
// built from ItemTemplate (a DataTemplateSelector is asked per item) with the item, or the node when
// ItemTemplateContextType is Node, as its BindingContext. Tapping a row (its TapGestureRecognizer) expands or
// collapses the node; expanding a node with no children asks LoadOnDemandCommand (CanExecute/Execute with the
// node), which fills it through PopulateChildNodes. Nothing is animated; the sizing properties are held.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;

namespace Syncfusion.Maui.TreeView;

/// <summary>
/// Each property made with rebuilds left true runs Rebuild, and so does any change of an
/// ItemsSource that raises collection changes. Rebuild moves the subscription to the new source and
/// replaces Nodes with fresh, unexpanded roots, so expansion state and loaded children are lost.
/// SetExpanded is the only path that changes IsExpanded, and every call redraws all rows through
/// ShowRows, which walks Nodes depth first. A child row at the defaults gets a left margin of 1 ×
/// 40 + 40 = 80. BringIntoView matches rows by BindingContext, so it can only scroll to a row that
/// is shown.
/// </summary>
public enum ExpandActionTarget { Node }
public enum AutoExpandMode { None, RootNodesExpanded, AllNodesExpanded }
public enum TreeNodeSizeMode { Dynamic }
public enum TreeSelectionMode { Extended }
public enum TreeViewNotificationSubscriptionMode { PropertyChange }
public enum ItemTemplateContextType { Item, Node }

public class TreeViewNode
{
    public object? Content { get; set; }
    public TreeViewNode? ParentNode { get; internal set; }
    public int Level { get; internal set; }
    public bool IsExpanded { get; internal set; }
    public ObservableCollection<TreeViewNode> ChildNodes { get; } = [];

    /// <summary>Makes a child node for each item (what a load-on-demand command does).</summary>
    public void PopulateChildNodes(IEnumerable childItems)
    {
        foreach (var item in childItems)
            ChildNodes.Add(new TreeViewNode { Content = item, ParentNode = this, Level = Level + 1 });
    }
}

public class SfTreeView : ScrollView
{
    public static readonly BindableProperty ItemsSourceProperty = Create(nameof(ItemsSource), typeof(IEnumerable), null);
    public static readonly BindableProperty ItemTemplateProperty = Create(nameof(ItemTemplate), typeof(DataTemplate), null);
    public static readonly BindableProperty ItemTemplateContextTypeProperty = Create(nameof(ItemTemplateContextType), typeof(ItemTemplateContextType), ItemTemplateContextType.Item);
    public static readonly BindableProperty AutoExpandModeProperty = Create(nameof(AutoExpandMode), typeof(AutoExpandMode), AutoExpandMode.None);
    public static readonly BindableProperty LoadOnDemandCommandProperty = Create(nameof(LoadOnDemandCommand), typeof(ICommand), null);
    public static readonly BindableProperty IndentationProperty = Create(nameof(Indentation), typeof(double), 40d);
    public static readonly BindableProperty ExpanderWidthProperty = Create(nameof(ExpanderWidth), typeof(double), 40d);
    public static readonly BindableProperty ExpandActionTargetProperty = Create(nameof(ExpandActionTarget), typeof(ExpandActionTarget), ExpandActionTarget.Node, false);
    public static readonly BindableProperty NodeSizeModeProperty = Create(nameof(NodeSizeMode), typeof(TreeNodeSizeMode), TreeNodeSizeMode.Dynamic, false);
    public static readonly BindableProperty SelectionModeProperty = Create(nameof(SelectionMode), typeof(TreeSelectionMode), TreeSelectionMode.Extended, false);
    public static readonly BindableProperty NotificationSubscriptionModeProperty = Create(nameof(NotificationSubscriptionMode), typeof(TreeViewNotificationSubscriptionMode), TreeViewNotificationSubscriptionMode.PropertyChange, false);
    public static readonly BindableProperty IsAnimationEnabledProperty = Create(nameof(IsAnimationEnabled), typeof(bool), false, false);

    static BindableProperty Create(string name, Type type, object? defaultValue, bool rebuilds = true) =>
        BindableProperty.Create(name, type, typeof(SfTreeView), defaultValue, propertyChanged: rebuilds ? (b, _, _) => ((SfTreeView)b).Rebuild() : null);

    readonly VerticalStackLayout _rows = new();
    INotifyCollectionChanged? _observed;

    public SfTreeView() => Content = _rows;

    public IEnumerable? ItemsSource { get => (IEnumerable?)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    public DataTemplate? ItemTemplate { get => (DataTemplate?)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
    public ItemTemplateContextType ItemTemplateContextType { get => (ItemTemplateContextType)GetValue(ItemTemplateContextTypeProperty); set => SetValue(ItemTemplateContextTypeProperty, value); }
    public AutoExpandMode AutoExpandMode { get => (AutoExpandMode)GetValue(AutoExpandModeProperty); set => SetValue(AutoExpandModeProperty, value); }
    public ICommand? LoadOnDemandCommand { get => (ICommand?)GetValue(LoadOnDemandCommandProperty); set => SetValue(LoadOnDemandCommandProperty, value); }
    public double Indentation { get => (double)GetValue(IndentationProperty); set => SetValue(IndentationProperty, value); }
    public double ExpanderWidth { get => (double)GetValue(ExpanderWidthProperty); set => SetValue(ExpanderWidthProperty, value); }
    public ExpandActionTarget ExpandActionTarget { get => (ExpandActionTarget)GetValue(ExpandActionTargetProperty); set => SetValue(ExpandActionTargetProperty, value); }
    public TreeNodeSizeMode NodeSizeMode { get => (TreeNodeSizeMode)GetValue(NodeSizeModeProperty); set => SetValue(NodeSizeModeProperty, value); }
    public TreeSelectionMode SelectionMode { get => (TreeSelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
    public TreeViewNotificationSubscriptionMode NotificationSubscriptionMode { get => (TreeViewNotificationSubscriptionMode)GetValue(NotificationSubscriptionModeProperty); set => SetValue(NotificationSubscriptionModeProperty, value); }
    public bool IsAnimationEnabled { get => (bool)GetValue(IsAnimationEnabledProperty); set => SetValue(IsAnimationEnabledProperty, value); }

    /// <summary>The root nodes, one per item of ItemsSource.</summary>
    public ObservableCollection<TreeViewNode> Nodes { get; } = [];

    /// <summary>Scrolls the node's row into view, expanding its ancestors first when asked to.</summary>
    public void BringIntoView(TreeViewNode node, bool disableAnimation, bool canExpand, ScrollToPosition position)
    {
        if (canExpand)
            for (var parent = node.ParentNode; parent != null; parent = parent.ParentNode) SetExpanded(parent, true);
        var row = _rows.Children.OfType<View>().FirstOrDefault(r => r.BindingContext == node || r.BindingContext == node.Content);
        if (row == null) return;
        var point = GetScrollPositionForElement(row, position);
        SetScrolledPosition(0, Math.Max(0, point.Y));
    }

    void SetExpanded(TreeViewNode node, bool expand)
    {
        if (node.IsExpanded == expand) return;
        if (expand && node.ChildNodes.Count == 0 && LoadOnDemandCommand?.CanExecute(node) == true)
            LoadOnDemandCommand.Execute(node);
        node.IsExpanded = expand;
        ShowRows();
    }

    void Rebuild()
    {
        if (_observed != null) _observed.CollectionChanged -= OnItemsChanged;
        _observed = ItemsSource as INotifyCollectionChanged;
        if (_observed != null) _observed.CollectionChanged += OnItemsChanged;
        Nodes.Clear();
        foreach (var item in ItemsSource ?? Array.Empty<object>()) Nodes.Add(new TreeViewNode { Content = item });
        if (AutoExpandMode != AutoExpandMode.None)
            foreach (var node in Nodes.ToList()) AutoExpand(node);
        ShowRows();
    }

    void OnItemsChanged(object? sender, NotifyCollectionChangedEventArgs e) => Rebuild();

    void AutoExpand(TreeViewNode node)
    {
        SetExpanded(node, true);
        if (AutoExpandMode == AutoExpandMode.AllNodesExpanded)
            foreach (var child in node.ChildNodes.ToList()) AutoExpand(child);
    }

    void ShowRows()
    {
        _rows.Clear();
        foreach (var node in Nodes) AddRows(node);
    }

    void AddRows(TreeViewNode node)
    {
        var context = ItemTemplateContextType == ItemTemplateContextType.Node ? node : node.Content;
        var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(node.Content, this) : ItemTemplate;
        var row = template?.CreateContent() as View ?? new Label { Text = node.Content?.ToString() };
        row.BindingContext = context;
        row.Margin = new Thickness(node.Level * Indentation + ExpanderWidth, 0, 0, 0);
        row.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => SetExpanded(node, !node.IsExpanded)) });
        _rows.Add(row);
        if (node.IsExpanded)
            foreach (var child in node.ChildNodes) AddRows(child);
    }
}
