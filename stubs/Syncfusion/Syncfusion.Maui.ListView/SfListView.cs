// Stand-in for Syncfusion.Maui.ListView: SfListView is a ScrollView over a stack that shows each item of
// ItemsSource through ItemTemplate (kept in step with a changing collection). Tapping an item (the
// TapGestureRecognizer added to each item view) selects it unless SelectionMode is None and raises
// ItemTapped; Loaded (ListViewLoadedEventArgs) is raised when the view is loaded; ScrollTo moves the
// scroll position. The DataSource extensions' ForEach runs an action on each item of a sequence.
using System.Collections;

namespace Syncfusion.Maui.ListView
{
    public enum SelectionMode { None, Multiple }

    public enum AutoFitMode { Height, DynamicHeight }

    public class ItemTappedEventArgs(object? dataItem) : EventArgs
    {
        public object? DataItem { get; } = dataItem;
    }

    public class ListViewLoadedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Every item view is built at once through BindableLayout on an inner stack; Syncfusion's list
    /// reuses item views as they scroll in and out.
    /// </summary>
    public class SfListView : ScrollView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), propertyChanged: (b, _, v) => BindableLayout.SetItemsSource(((SfListView)b)._items, (IEnumerable?)v));
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView), propertyChanged: (b, _, v) => BindableLayout.SetItemTemplate(((SfListView)b)._items, (DataTemplate?)v));
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfListView), defaultBindingMode: BindingMode.TwoWay);
        /// <summary>
        /// Only None and Multiple exist here, and the default is None; Syncfusion also has Single
        /// and SingleDeselect, with Single as its default.
        /// </summary>
        public static readonly BindableProperty SelectionModeProperty =
            BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SfListView), SelectionMode.None);
        /// <summary>
        /// SelectionBackground and AutoFitMode are only stored here: selected items get no
        /// highlight, and item sizes come from the stack layout alone.
        /// </summary>
        public static readonly BindableProperty SelectionBackgroundProperty =
            BindableProperty.Create(nameof(SelectionBackground), typeof(Color), typeof(SfListView));
        public static readonly BindableProperty AutoFitModeProperty =
            BindableProperty.Create(nameof(AutoFitMode), typeof(AutoFitMode), typeof(SfListView), AutoFitMode.Height);
        public static readonly BindableProperty ScrollBarVisibilityProperty =
            BindableProperty.Create(nameof(ScrollBarVisibility), typeof(ScrollBarVisibility), typeof(SfListView), ScrollBarVisibility.Default,
                propertyChanged: (b, _, v) => ((SfListView)b).VerticalScrollBarVisibility = ((SfListView)b).HorizontalScrollBarVisibility = (ScrollBarVisibility)v);

        readonly StackLayout _items = new();

        public SfListView()
        {
            Content = _items;
            _items.ChildAdded += (_, e) =>
            {
                var view = (View)e.Element;
                view.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => OnItemTapped(view.BindingContext)) });
            };
            base.Loaded += (_, _) => Loaded?.Invoke(this, new ListViewLoadedEventArgs());
        }

        public IEnumerable? ItemsSource { get => (IEnumerable?)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate? ItemTemplate { get => (DataTemplate?)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object? SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public Color? SelectionBackground { get => (Color?)GetValue(SelectionBackgroundProperty); set => SetValue(SelectionBackgroundProperty, value); }
        public AutoFitMode AutoFitMode { get => (AutoFitMode)GetValue(AutoFitModeProperty); set => SetValue(AutoFitModeProperty, value); }
        public ScrollBarVisibility ScrollBarVisibility { get => (ScrollBarVisibility)GetValue(ScrollBarVisibilityProperty); set => SetValue(ScrollBarVisibilityProperty, value); }

        public event EventHandler<ItemTappedEventArgs>? ItemTapped;
        public new event EventHandler<ListViewLoadedEventArgs>? Loaded;

        protected override void OnPropertyChanged(string? propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == OrientationProperty.PropertyName)
                _items.Orientation = Orientation == ScrollOrientation.Horizontal ? StackOrientation.Horizontal : StackOrientation.Vertical;
        }

        void OnItemTapped(object? item)
        {
            // In Multiple mode a tap here only replaces SelectedItem; Syncfusion collects the
            // picks in SelectedItems.
            if (SelectionMode != SelectionMode.None) SelectedItem = item;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(item));
        }

        /// <summary>
        /// disableAnimation is ignored here, while Syncfusion animates the scroll unless it is
        /// true.
        /// </summary>
        public void ScrollTo(double offset, bool disableAnimation = false) =>
            SetScrolledPosition(Orientation == ScrollOrientation.Horizontal ? offset : 0, Orientation == ScrollOrientation.Horizontal ? 0 : offset);

        public void ScrollTo(object item, ScrollToPosition position, bool disableAnimation = false)
        {
            var view = _items.Children.OfType<VisualElement>().FirstOrDefault(v => Equals(v.BindingContext, item));
            if (view == null) return;
            var point = GetScrollPositionForElement(view, position);
            SetScrolledPosition(Math.Max(0, point.X), Math.Max(0, point.Y));
        }
    }
}

namespace Syncfusion.Maui.ListView.Helpers
{
    public static class SfListViewHelper
    {
        /// <summary>The scroll view that scrolls the list: the list itself.</summary>
        public static ScrollView GetScrollView(SfListView listView) => listView;
    }
}

namespace Syncfusion.Maui.DataSource.Extensions
{
    public static class FunctionalExtensions
    {
        /// <summary>Runs the action on each item of the sequence.</summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source) action(item);
        }
    }
}
