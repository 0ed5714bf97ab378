/*
 * Builds, in code, the view for one care record entry in the flyout: a two-row grid with a heart
 * icon, header and subheader labels bound to the record, and a check glyph shown when the record
 * is selected. Tapping anywhere on the grid runs a navigation command taken from the element named
 * "RootFlyout" and passes the record to it. FindResource supplies the label styles and glyph font,
 * looking in the page's resources before the application's.
 */
using BadgerNotes.Models.CareRecord;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace BadgerNotes.Views;
public partial class AppFlyoutPage : FlyoutPage
{
    /// <summary>
    /// The page's own dictionary wins over the application-wide one, and the result is null only
    /// when there is no current application.
    /// </summary>
    object FindResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        return Application.Current?.Resources[key];
    }

    View CreateCareRecordItem()
    {
        var grid = new Grid
        {
            ColumnSpacing = 0,
            RowSpacing = 0,
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            },
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            },
            Margin = new Thickness(0, 0, 0, 10),
        };
        // The grid is exposed to screen readers as one element, so the whole row is read and
        // activated together.
        AutomationProperties.SetIsInAccessibleTree(grid, true);
        SemanticProperties.SetHint(grid, "Double tap to view");
        // With the header "Checkup" and the subheader "Today", the description becomes "Checkup
        // Today".
        grid.SetBinding(SemanticProperties.DescriptionProperty, new MultiBinding
        {
            StringFormat = "{0} {1}",
            Bindings =
            {
                new Binding(nameof(CareRecordModel.HeaderText)),
                new Binding(nameof(CareRecordModel.SubHeaderText))
            }
        });

        var tapGesture = new TapGestureRecognizer();
        // The item's own binding context is the record, so the command is read from the binding
        // context of the element named RootFlyout instead; that element is looked up once, when
        // this method runs.
        tapGesture.SetBinding(
            TapGestureRecognizer.CommandProperty,
            new Binding("BindingContext.NavigateToCareRecordCommand", source: FindByName("RootFlyout")));
        // The binding path "." passes the whole record as the command parameter.
        tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        grid.GestureRecognizers.Add(tapGesture);

        // The image is input-transparent, so taps on it reach the grid's recognizer; it sits in
        // column 0, row 0 by default.
        var heartImage = new Image
        {
            Source = ImageSource.FromFile("iconheart.png"),
            HeightRequest = 20,
            WidthRequest = 20,
            Margin = new Thickness(0, 5, 17, 0),
            VerticalOptions = LayoutOptions.Start,
            HorizontalOptions = LayoutOptions.Start,
            InputTransparent = true,
        };
        grid.Children.Add(heartImage);

        var headerLabel = new Label
        {
            InputTransparent = true,
            VerticalTextAlignment = TextAlignment.Start,
            VerticalOptions = LayoutOptions.StartAndExpand,
            FontAttributes = FontAttributes.None,
            FontSize = 18,
            Margin = new Thickness(0, 0, 0, 5),
        };
        headerLabel.StyleId = "HeaderText";
        Grid.SetColumn(headerLabel, 1);
        headerLabel.SetBinding(Label.TextProperty, new Binding(nameof(CareRecordModel.HeaderText)));
        // Properties set directly above outrank setters in this style, so the font size and margin
        // stay as given.
        headerLabel.Style = (Style)FindResource("BaseHeaderLabelStyle");
        // The prefixes Label1_ and Label2_ let UI tests tell the header and subheader of the same
        // record apart.
        headerLabel.SetBinding(
            Element.AutomationIdProperty,
            new Binding(nameof(CareRecordModel.AutomationId), stringFormat: "Label1_{0:A}"));
        grid.Children.Add(headerLabel);

        var subHeaderLabel = new Label
        {
            InputTransparent = true,
        };
        subHeaderLabel.StyleId = "SubHeaderText";
        Grid.SetColumn(subHeaderLabel, 1);
        Grid.SetRow(subHeaderLabel, 1);
        subHeaderLabel.SetBinding(Label.TextProperty, new Binding(nameof(CareRecordModel.SubHeaderText)));
        subHeaderLabel.Style = (Style)FindResource("BaseSubHeaderLabelStyle");
        subHeaderLabel.Margin = new Thickness(0, 0, 0, 5);
        subHeaderLabel.SetBinding(
            Element.AutomationIdProperty,
            new Binding(nameof(CareRecordModel.AutomationId), stringFormat: "Label2_{0:A}"));
        grid.Children.Add(subHeaderLabel);

        var selectedImage = new Image
        {
            Margin = new Thickness(10, 3, 10, 0),
            VerticalOptions = LayoutOptions.Start,
            HorizontalOptions = LayoutOptions.Center,
        };
        // The glyph spans both rows in the right-hand Auto column.
        Grid.SetRow(selectedImage, 0);
        Grid.SetRowSpan(selectedImage, 2);
        Grid.SetColumn(selectedImage, 2);
        selectedImage.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(CareRecordModel.IsSelected)));

        var selectedGlyph = new FontImageSource
        {
            Size = 20,
        };
        // The colour and glyph are dynamic resources and follow later resource changes, but the
        // font family is read only once, here.
        selectedGlyph.SetDynamicResource(FontImageSource.ColorProperty, "BuddySecondary");
        selectedGlyph.FontFamily = (string)FindResource("FontAwesomeProSolid");
        selectedGlyph.SetDynamicResource(FontImageSource.GlyphProperty, "CheckCircle");
        selectedImage.Source = selectedGlyph;
        grid.Children.Add(selectedImage);

        return grid;
    }
}
