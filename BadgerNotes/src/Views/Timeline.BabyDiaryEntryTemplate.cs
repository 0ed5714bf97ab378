/*
 * Builds the data template that shows one diary entry on the timeline: a time label, the entry
 * text, one large top picture, and a row of two smaller pictures below it. Every control binds to
 * properties of the entry item it is shown for. The item's flags decide which picture areas are
 * visible, and a counter overlay can cover the bottom-right picture. Tapping any picture runs a
 * command found on the binding context of the Timeline that holds the entry, with the entry item
 * passed as the parameter.
 */
using Priderel.PatientPortal.ServiceModels;
using BadgerNotes.Models.Timeline;
using Prism.Navigation;
using BadgerNotes.Services;
using HtmlAgilityPack;
using LocalizationResourceManager.Maui;
using static Microsoft.Maui.ApplicationModel.Permissions;
using static Microsoft.Maui.ApplicationModel.Permissions.StorageWrite;
using Microsoft.Maui.Dispatching;
namespace BadgerNotes.Views;
public partial class Timeline : ContentView, IDestructible
{
    /// <summary>
    /// The factory passed to DataTemplate runs for each entry the list creates, so every entry gets
    /// its own control tree and no control is shared between items.
    /// </summary>
    private static DataTemplate CreateTimelineEntryTemplate()
    {
        return new DataTemplate(() =>
        {
            var diaryEntryTimeLabel = new Label();
            // Every element of an entry binds AutomationId to the same item value, so that id
            // marks the entry as a whole rather than one particular control.
            diaryEntryTimeLabel.SetBinding(Element.AutomationIdProperty, nameof(TimelineEntryItemDisplayModel.AutomationId));
            diaryEntryTimeLabel.SetBinding(Label.TextProperty, nameof(TimelineEntryItemDisplayModel.DiaryEntryTime));

            var diaryTextLabel = new Label();
            diaryTextLabel.SetBinding(Element.AutomationIdProperty, nameof(TimelineEntryItemDisplayModel.AutomationId));
            diaryTextLabel.SetBinding(Label.TextProperty, nameof(TimelineEntryItemDisplayModel.DiaryText));

            // The grid has no rows or columns, so its children share one cell. Children added
            // later are drawn on top, so the loading indicator sits over the picture.
            var topImageContainer = new Grid();
            topImageContainer.SetBinding(Element.AutomationIdProperty, nameof(TimelineEntryItemDisplayModel.AutomationId));
            topImageContainer.SetBinding(VisualElement.IsVisibleProperty, nameof(TimelineEntryItemDisplayModel.ShowTopImage));

            var topImageLoadingIndicator = new ActivityIndicator();
            // Nested paths such as "TopImage.IsLoading" are plain strings and are not checked when
            // the code is compiled the way the nameof bindings are. Renaming those properties
            // breaks the binding without any error.
            topImageLoadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "TopImage.IsLoading");
            // Visibility follows ShowTopImage, not the loading state. IsRunning alone decides
            // whether the spinner animates.
            topImageLoadingIndicator.SetBinding(VisualElement.IsVisibleProperty, nameof(TimelineEntryItemDisplayModel.ShowTopImage));

            // This source finds the nearest Timeline above the entry in the visual tree. It only
            // resolves once the entry is placed inside a Timeline. The same instance serves all
            // three picture taps.
            var timeline = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Timeline));
            var topImageTap = new TapGestureRecognizer();
            // The command is the timeline's, found through the Timeline holding the entry; "."
            // passes the whole entry item as the tap parameter, not the picture alone, so the
            // command can tell which entry was tapped.
            topImageTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewBabyDiaryTopImageCommand", source: timeline));
            topImageTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

            var topImage = new Image();
            topImage.GestureRecognizers.Add(topImageTap);
            topImage.SetBinding(Image.SourceProperty, "TopImage.Source");
            topImage.SetBinding(SemanticProperties.DescriptionProperty, "TopImage.AltText");
            topImage.SetBinding(Element.AutomationIdProperty, nameof(TimelineEntryItemDisplayModel.AutomationId));

            topImageContainer.Children.Add(topImage);
            topImageContainer.Children.Add(topImageLoadingIndicator);

            // Two star-sized columns split the row's width equally between the left and right
            // pictures.
            var bottomImagesContainer = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star)
                }
            };
            bottomImagesContainer.SetBinding(Element.AutomationIdProperty, nameof(TimelineEntryItemDisplayModel.AutomationId));
            bottomImagesContainer.SetBinding(VisualElement.IsVisibleProperty, nameof(TimelineEntryItemDisplayModel.ShowBottomImages));

            var bottomLeftContainer = new Grid();
            bottomLeftContainer.SetBinding(VisualElement.IsVisibleProperty, nameof(TimelineEntryItemDisplayModel.ShowBottomImages));

            var bottomLeftLoadingIndicator = new ActivityIndicator();
            // This spinner has no visibility binding of its own. It is hidden whenever its parent
            // containers are hidden.
            bottomLeftLoadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "BottomLeftImage.IsLoading");

            var bottomLeftTap = new TapGestureRecognizer();
            bottomLeftTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewBabyDiaryLeftImageCommand", source: timeline));
            bottomLeftTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

            var bottomLeftImage = new Image();
            bottomLeftImage.GestureRecognizers.Add(bottomLeftTap);
            bottomLeftImage.SetBinding(Image.SourceProperty, "BottomLeftImage.Source");
            bottomLeftImage.SetBinding(SemanticProperties.DescriptionProperty, "BottomLeftImage.AltText");
            bottomLeftImage.SetBinding(Element.AutomationIdProperty, nameof(TimelineEntryItemDisplayModel.AutomationId));

            bottomLeftContainer.Children.Add(bottomLeftImage);
            bottomLeftContainer.Children.Add(bottomLeftLoadingIndicator);

            var bottomRightContainer = new Grid();
            bottomRightContainer.SetBinding(Element.AutomationIdProperty, nameof(TimelineEntryItemDisplayModel.AutomationId));
            bottomRightContainer.SetBinding(VisualElement.IsVisibleProperty, nameof(TimelineEntryItemDisplayModel.ShowBottomImages));

            var bottomRightLoadingIndicator = new ActivityIndicator();
            bottomRightLoadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "BottomRightImage.IsLoading");

            var bottomRightTap = new TapGestureRecognizer();
            bottomRightTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewBabyDiaryRightImageCommand", source: timeline));
            bottomRightTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

            var bottomRightImage = new Image();
            bottomRightImage.GestureRecognizers.Add(bottomRightTap);
            bottomRightImage.SetBinding(Image.SourceProperty, "BottomRightImage.Source");
            bottomRightImage.SetBinding(SemanticProperties.DescriptionProperty, "BottomRightImage.AltText");
            bottomRightImage.SetBinding(Element.AutomationIdProperty, nameof(TimelineEntryItemDisplayModel.AutomationId));

            // The overlay is added to the right container after the picture and the spinner, so it
            // covers both. It shows only when HasRemainingImages is true.
            var remainingImagesOverlay = new Grid();
            remainingImagesOverlay.SetBinding(Element.AutomationIdProperty, nameof(TimelineEntryItemDisplayModel.AutomationId));
            remainingImagesOverlay.SetBinding(VisualElement.IsVisibleProperty, nameof(TimelineEntryItemDisplayModel.HasRemainingImages));

            var remainingImagesLabel = new Label();
            remainingImagesLabel.SetBinding(Element.AutomationIdProperty, nameof(TimelineEntryItemDisplayModel.AutomationId));
            // The number is bound without a format string, so the label shows the property's plain
            // text form.
            remainingImagesLabel.SetBinding(Label.TextProperty, nameof(TimelineEntryItemDisplayModel.RemainingImagesNumber));

            remainingImagesOverlay.Children.Add(remainingImagesLabel);

            bottomRightContainer.Children.Add(bottomRightImage);
            bottomRightContainer.Children.Add(bottomRightLoadingIndicator);
            bottomRightContainer.Children.Add(remainingImagesOverlay);

            // Grid.Add takes the column before the row: the left container goes in column 0 and
            // the right one in column 1, both in row 0.
            bottomImagesContainer.Add(bottomLeftContainer, 0, 0);
            bottomImagesContainer.Add(bottomRightContainer, 1, 0);

            // The stack sets the order from top to bottom: time, text, top picture, picture row.
            // Containers that are hidden take up no space in the stack.
            return new VerticalStackLayout
            {
                Children =
                {
                    diaryEntryTimeLabel,
                    diaryTextLabel,
                    topImageContainer,
                    bottomImagesContainer
                }
            };
        });
    }
}
