/*
 * Builds the item template for timeline filter chips. Each item is drawn as a framed chip holding
 * a text label and a close glyph, and both are bound to the item's IsSelected, Label and
 * AutomationId properties. Tapping a chip runs the root view's ToggleFilterCommand with the item
 * as the parameter. FindResource supplies the converters, glyph text and font family.
 */
using BadgerNotes.Enums;
using BadgerNotes.Models.CareRecord;
using Prism.Navigation;

namespace BadgerNotes.Views;

public partial class Timeline : ContentView, IDestructible
{
    private DataTemplate CreateFilterTemplate()
    {
        return new DataTemplate(() =>
        {
            var filterFrame = new Frame
            {
                HasShadow = false,
                Padding = new Thickness(5),
                Margin = new Thickness(4, 0, 0, 0),
                CornerRadius = 5,
                VerticalOptions = LayoutOptions.Center
            };
            // The border colour and the label's text colour use the same converter, so one
            // IsSelected change restyles both together.
            filterFrame.SetBinding(Microsoft.Maui.Controls.Frame.BorderColorProperty,
                new Binding("IsSelected", converter: (IValueConverter)FindResource("TimelineFilterIsSelectedToColorConverter")));

            var tapGesture = new TapGestureRecognizer();
            // The source is RootView rather than the item, because the command lives on the page's
            // binding context and not on each filter item.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.ToggleFilterCommand", source: RootView));
            // The path "." passes the whole bound filter item to the command.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            filterFrame.GestureRecognizers.Add(tapGesture);

            var filterLayout = new HorizontalStackLayout { Spacing = 5 };

            var filterLabel = new Label
            {
                LineBreakMode = LineBreakMode.NoWrap,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(2, 0)
            };
            SemanticProperties.SetHint(filterLabel, "Filter");
            filterLabel.SetBinding(Label.TextProperty, new Binding("Label"));
            filterLabel.SetDynamicResource(VisualElement.StyleProperty, "BaseLabelStyle");
            filterLabel.FontSize = 12;
            filterLabel.SetBinding(Label.TextColorProperty,
                new Binding("IsSelected", converter: (IValueConverter)FindResource("TimelineFilterIsSelectedToColorConverter")));
            filterLabel.SetBinding(Element.AutomationIdProperty, new Binding("AutomationId", stringFormat: "Label1_{0:A}"));
            filterLayout.Children.Add(filterLabel);

            var closeLabel = new Label
            {
                Text = (string)FindResource("Times")
            };
            // The close glyph appears only while the filter is selected.
            closeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected"));
            closeLabel.SetDynamicResource(Label.TextColorProperty, "Highlight");
            closeLabel.FontSize = 12;
            // Only Android gets a two-unit top padding, and other platforms get none.
            closeLabel.Padding = DeviceInfo.Platform == DevicePlatform.Android ? new Thickness(0, 2, 0, 0) : new Thickness(0);
            closeLabel.VerticalOptions = LayoutOptions.Center;
            closeLabel.HorizontalOptions = LayoutOptions.End;
            closeLabel.FontFamily = (string)FindResource("FontAwesomeProRegular");
            closeLabel.SetBinding(Element.AutomationIdProperty, new Binding("AutomationId", stringFormat: "Label2_{0:A}"));
            filterLayout.Children.Add(closeLabel);

            filterFrame.Content = filterLayout;
            return filterFrame;
        });
    }

    /// <summary>
    /// If the key is found in neither dictionary, null comes back, and the casts at the call sites
    /// then pass null along without throwing.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
        // This view's own resources are checked first, so they take precedence over
        // application-wide entries with the same key.
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}
