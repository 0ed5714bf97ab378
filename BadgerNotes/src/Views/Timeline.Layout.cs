/*
 * Builds the timeline view in code, with the filters, list and no-results panel sharing one grid,
 * and an error label and spinner layered above it.
 */
using BadgerNotes.Converters;
using BadgerNotes.Enums;
using BadgerNotes.Helpers;
using BadgerNotes.Models.Timeline;
using BadgerNotes.Resources.Strings;
using BadgerNotes.ViewModels;
using Priderel.Shared.Mobile.Framework.CustomControls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Mopups.Services;
using Newtonsoft.Json.Linq;
using Prism.Navigation;
using Syncfusion.Maui.ListView;

namespace BadgerNotes.Views;

public partial class Timeline : ContentView, IDestructible
{
    private Timeline RootView;
    private SfListView TimelineListView;

    /// <summary>
    /// The converters are added to Resources by key, so running this twice would throw on the
    /// duplicate keys.
    /// </summary>
    private void InitializeComponent()
    {
        RootView = this;
        NavigationPage.SetHasNavigationBar(this, false);

        Resources.Add("TimelineEntryItemDisplayModelToImageConverter", new TimelineEntryItemDisplayModelToImageConverter());
        Resources.Add("TimelineFilterIsSelectedToColorConverter", new TimelineFilterIsSelectedToColorConverter());
        Resources.Add("IsBirthWeekToAppointmentImageConverter", new IsBirthWeekToAppointmentImageConverter());

        var inverseBoolConverter = (IValueConverter)Application.Current.Resources["InverseBoolConverter"];

        var rootGrid = new Grid();
        rootGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "ScrollViewBackgroundColor");

        var contentGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(new GridLength(1)),
                new RowDefinition(GridLength.Star)
            },
            RowSpacing = 0,
            VerticalOptions = LayoutOptions.StartAndExpand
        };

        // Filter selector
        var filtersView = new CollectionView
        {
            HeightRequest = 30,
            Margin = new Thickness(5, 8, 5, 8),
            ItemTemplate = CreateFilterTemplate(),
            ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal) { ItemSpacing = 5 }
        };
        Grid.SetRow(filtersView, 0);
        filtersView.SetDynamicResource(VisualElement.BackgroundColorProperty, "DefaultBackgroundColor");
        filtersView.SetBinding(ItemsView.ItemsSourceProperty, "TimelineFilters");
        filtersView.SetBinding(VisualElement.IsVisibleProperty, "AreFiltersVisible");
        contentGrid.Add(filtersView);

        var separator = new BoxView
        {
            Margin = new Thickness(0),
            HeightRequest = 1
        };
        Grid.SetRow(separator, 1);
        separator.SetDynamicResource(VisualElement.StyleProperty, "SeparatorBoxViewStyle");
        separator.SetBinding(VisualElement.IsVisibleProperty, "AreFiltersVisible");
        contentGrid.Add(separator);

        // Timeline entries
        TimelineListView = new SfListView
        {
            AutoFitMode = AutoFitMode.DynamicHeight,
            SelectionMode = Syncfusion.Maui.ListView.SelectionMode.Multiple,
            ScrollBarVisibility = ScrollBarVisibility.Always,
            VerticalOptions = LayoutOptions.StartAndExpand,
            ItemTemplate = new DataTemplate(LoadTimelineEntryTemplate)
        };
        Grid.SetRow(TimelineListView, 2);
        TimelineListView.SetBinding(SfListView.ItemsSourceProperty, "TimelineModel.Entries");
        TimelineListView.SetBinding(VisualElement.IsVisibleProperty, "IsTimelineVisible");
        contentGrid.Add(TimelineListView);

        // No results / no entries message
        var noResultsFrame = new FrameWithShadow
        {
            Padding = new Thickness(0),
            Margin = new Thickness(0, 0, 0, 20),
            CornerRadius = 0,
            HasShadow = true,
            VerticalOptions = LayoutOptions.Start
        };
        Grid.SetRow(noResultsFrame, 2);
        noResultsFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "HighlightAlt");
        noResultsFrame.SetBinding(VisualElement.IsVisibleProperty, "ShowNoFilterResultsMessage");

        var messageStack = new VerticalStackLayout
        {
            Margin = new Thickness(12, 20, 12, 20),
            Spacing = 12
        };

        var titleLabel = new Label
        {
            Text = AppResources.TimelineNoFilterResultsTitle,
            FontSize = 20,
            FontAttributes = FontAttributes.Bold
        };
        titleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowNoBabyDiaryEntriesMessage", converter: inverseBoolConverter));
        titleLabel.SetDynamicResource(VisualElement.StyleProperty, "BaseLabelStyle");
        titleLabel.SetDynamicResource(Label.TextColorProperty, "QuestionGrey");
        AutomationProperties.SetIsInAccessibleTree(titleLabel, true);
        messageStack.Add(titleLabel);

        var introLabel = new Label
        {
            FontSize = 14,
            HorizontalOptions = LayoutOptions.Center,
            Margin = new Thickness(0, 0, 12, 0)
        };
        introLabel.SetDynamicResource(VisualElement.StyleProperty, "BaseLabelStyle");
        introLabel.SetDynamicResource(Label.TextColorProperty, "TextGrey");
        AutomationProperties.SetIsInAccessibleTree(introLabel, true);

        var noEntriesTrigger = new DataTrigger(typeof(Label))
        {
            Binding = new Binding("ShowNoBabyDiaryEntriesMessage"),
            Value = "True"
        };
        noEntriesTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = AppResources.NoBabyDiaryEntries });
        introLabel.Triggers.Add(noEntriesTrigger);

        var noFilterResultsTrigger = new DataTrigger(typeof(Label))
        {
            Binding = new Binding("ShowNoBabyDiaryEntriesMessage", converter: inverseBoolConverter),
            Value = "True"
        };
        noFilterResultsTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = AppResources.TimelineNoFilterResultsIntroText });
        introLabel.Triggers.Add(noFilterResultsTrigger);

        messageStack.Add(introLabel);
        noResultsFrame.Content = messageStack;
        contentGrid.Add(noResultsFrame);

        rootGrid.Add(contentGrid);

        // Error message
        var errorLabel = new Label
        {
            Text = AppResources.TimelineErrorRetrievingData,
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            HorizontalTextAlignment = TextAlignment.Center
        };
        errorLabel.SetBinding(VisualElement.IsVisibleProperty, "HasError");
        errorLabel.SetDynamicResource(VisualElement.StyleProperty, "WarningLabelStyle");
        AutomationProperties.SetIsInAccessibleTree(errorLabel, true);
        rootGrid.Add(errorLabel);

        // Busy indicator
        var busyLayout = new Microsoft.Maui.Controls.Compatibility.RelativeLayout
        {
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand
        };

        var busyStack = new VerticalStackLayout
        {
            Padding = new Thickness(12)
        };
        busyStack.SetBinding(VisualElement.IsVisibleProperty, "Busy");

        var spinner = new ActivityIndicator
        {
            Style = (Style)Application.Current.Resources["SpinnerStyle"],
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(0)
        };
        spinner.SetBinding(ActivityIndicator.IsRunningProperty, "Busy");
        spinner.SetBinding(VisualElement.IsVisibleProperty, "Busy");

        busyStack.Add(spinner);
        ((ICollection<View>)busyLayout.Children).Add(busyStack);
        rootGrid.Add(busyLayout);

        Content = rootGrid;
    }
}
