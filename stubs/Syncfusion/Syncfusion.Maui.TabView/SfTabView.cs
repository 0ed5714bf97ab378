// Stand-in for Syncfusion.Maui.TabView: SfTabView holds its SfTabItems in a grid, shows only the selected
// one, and raises SelectionChanged when SelectedIndex is changed; adding the first item selects it
// silently. No tab bar is drawn: TabBarHeight and IndicatorBackground are held.
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Syncfusion.Maui.TabView;

/// <summary>
/// When Items changes, the grid is rebuilt from Items and SelectedIndex is clamped into range, or
/// set to -1 when Items is empty, while _itemsChanging is set. OnSelectedIndexChanged then shows
/// the item but raises no event. Each selected state reaches the screen through IsSelected, whose
/// change sets the item's IsVisible. A SelectedIndex set directly is not clamped; if it is out of
/// range, no item is shown.
/// </summary>
public class TabSelectionChangedEventArgs(int oldIndex, int newIndex) : EventArgs
{
    public int OldIndex { get; } = oldIndex;
    public int NewIndex { get; } = newIndex;
}

/// <summary>One tab: a header and its Content.</summary>
public class SfTabItem : ContentView
{
    public static readonly BindableProperty HeaderProperty =
        BindableProperty.Create(nameof(Header), typeof(string), typeof(SfTabItem), string.Empty);
    public static readonly BindableProperty FontSizeProperty =
        BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SfTabItem), 14d);
    public static readonly BindableProperty TextColorProperty =
        BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfTabItem));
    public static readonly BindableProperty IsSelectedProperty =
        BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(SfTabItem), false, propertyChanged: (b, _, v) => ((SfTabItem)b).IsVisible = (bool)v);

    public SfTabItem() => IsVisible = false;

    public string Header { get => (string)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    public Color? TextColor { get => (Color?)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); internal set => SetValue(IsSelectedProperty, value); }
}

public class SfTabView : ContentView
{
    public static readonly BindableProperty SelectedIndexProperty =
        BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfTabView), -1, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfTabView)b).OnSelectedIndexChanged((int)o, (int)n));
    public static readonly BindableProperty TabBarHeightProperty =
        BindableProperty.Create(nameof(TabBarHeight), typeof(double), typeof(SfTabView), 48d);
    public static readonly BindableProperty IndicatorBackgroundProperty =
        BindableProperty.Create(nameof(IndicatorBackground), typeof(Color), typeof(SfTabView));

    readonly Grid _grid = new();
    bool _itemsChanging;

    public SfTabView()
    {
        Content = _grid;
        Items.CollectionChanged += OnItemsChanged;
    }

    public ObservableCollection<SfTabItem> Items { get; } = [];
    public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
    public double TabBarHeight { get => (double)GetValue(TabBarHeightProperty); set => SetValue(TabBarHeightProperty, value); }
    public Color? IndicatorBackground { get => (Color?)GetValue(IndicatorBackgroundProperty); set => SetValue(IndicatorBackgroundProperty, value); }

    public event EventHandler<TabSelectionChangedEventArgs>? SelectionChanged;

    void OnItemsChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        _grid.Clear();
        foreach (var item in Items) _grid.Add(item);
        // A selection forced by adding or removing items is not a user's change: no SelectionChanged.
        _itemsChanging = true;
        SelectedIndex = Items.Count == 0 ? -1 : Math.Clamp(SelectedIndex, 0, Items.Count - 1);
        _itemsChanging = false;
        ShowSelected();
    }

    void OnSelectedIndexChanged(int oldIndex, int newIndex)
    {
        ShowSelected();
        if (!_itemsChanging) SelectionChanged?.Invoke(this, new TabSelectionChangedEventArgs(oldIndex, newIndex));
    }

    void ShowSelected()
    {
        for (var i = 0; i < Items.Count; i++) Items[i].IsSelected = i == SelectedIndex;
    }
}
