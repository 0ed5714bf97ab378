/*
 * Lays the title bar out as a three-column grid: an auto-sized column on each side of a star
 * column that holds a centred title label. Each view property's change callback removes the
 * previous view and adds the new one to its fixed column, so replacing a view never leaves the old
 * one in the grid. After every placement the label is shown only while Content is null.
 */
using Microsoft.Maui.Controls;

namespace Priderel.Shared.Mobile.Framework.CustomControls
{
    /// <summary>
    /// A page's title bar: LeadingView on the left, TrailingView on the right and, between them,
    /// Content or, while there is none, the Title text.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class TitleView : Grid
    {
        /// <summary>
        /// Copies the new text straight into the label, which has no binding to Title.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(TitleView),
            propertyChanged: (view, _, title) => ((TitleView)view)._title.Text = (string)title);
        public static readonly BindableProperty LeadingViewProperty = BindableProperty.Create(nameof(LeadingView), typeof(View), typeof(TitleView),
            propertyChanged: (view, old, value) => ((TitleView)view).Place((View)old, (View)value, 0));
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(TitleView),
            propertyChanged: (view, old, value) => ((TitleView)view).Place((View)old, (View)value, 1));
        public static readonly BindableProperty TrailingViewProperty = BindableProperty.Create(nameof(TrailingView), typeof(View), typeof(TitleView),
            propertyChanged: (view, old, value) => ((TitleView)view).Place((View)old, (View)value, 2));

        /// <summary>
        /// Added in the constructor before any view can be placed, so Place can always toggle its
        /// visibility.
        /// </summary>
        private readonly Label _title = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

        public TitleView()
        {
            ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto));
            // Uses a dynamic resource, so the label picks up that style from the app's resources
            // and follows it if the entry is replaced.
            _title.SetDynamicResource(StyleProperty, "BaseHeaderLabelStyle");
            this.Add(_title, 1);
        }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public View LeadingView { get => (View)GetValue(LeadingViewProperty); set => SetValue(LeadingViewProperty, value); }
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public View TrailingView { get => (View)GetValue(TrailingViewProperty); set => SetValue(TrailingViewProperty, value); }

        private void Place(View old, View view, int column)
        {
            if (old != null)
                Children.Remove(old);
            if (view != null)
                this.Add(view, column);
            // Rechecked after a change to any of the three views, so setting LeadingView alone
            // also re-evaluates it. Content shares column 1 with the label and replaces it.
            _title.IsVisible = Content == null;
        }
    }
}
