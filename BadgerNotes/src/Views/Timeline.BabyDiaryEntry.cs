// Views/Timeline.BabyDiaryEntry.cs
using BadgerNotes.Enums;
using BadgerNotes.ViewModels;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using Prism.Navigation;
using Syncfusion.Maui.Shimmer;
namespace BadgerNotes.Views;

public partial class Timeline : ContentView, IDestructible
{
    // Item layout of a baby diary entry: date header, text and up to three media tiles.
    private View CreateBabyDiaryEntryView()
    {
        // The glyph and colour are dynamic resources, so a theme or resource swap updates this
        // icon live, while the font family is read once through FindStaticResource and stays fixed
        // after creation.
        var calendarIcon = new FontImageSource { Size = 30d };
        calendarIcon.SetDynamicResource(FontImageSource.ColorProperty, "BuddySecondary");
        calendarIcon.FontFamily = (string)FindStaticResource("FontAwesomeProLight");
        calendarIcon.SetDynamicResource(FontImageSource.GlyphProperty, "CalendarAlt");

        var calendarImage = new Image
        {
            HeightRequest = 22d,
            WidthRequest = 22d,
            Margin = new Thickness(0d, 0d, 5d, 0d),
            InputTransparent = true,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Start,
            Source = calendarIcon
        };
        // Each element's AutomationId is formatted from the bound item's AutomationId, so every
        // entry in the list gets its own distinct test identifiers rather than sharing one.
        calendarImage.SetBinding(Element.AutomationIdProperty, new Binding("AutomationId", stringFormat: "Image_Calendar_{0:A}"));

        var entryTimeLabel = new Label
        {
            VerticalOptions = LayoutOptions.End,
            FontSize = 15d,
            FontAttributes = FontAttributes.Bold
        };
        entryTimeLabel.SetDynamicResource(VisualElement.StyleProperty, "BaseLabelStyle");
        entryTimeLabel.SetBinding(Label.TextProperty, new Binding("DiaryEntryTime"));
        entryTimeLabel.SetDynamicResource(Label.TextColorProperty, "BuddySecondary");
        entryTimeLabel.SetBinding(Element.AutomationIdProperty, new Binding("AutomationId", stringFormat: "Label_DiaryEntryTime_{0:A}"));

        // The header row puts the calendar icon to the left of the entry time, with the icon's
        // right margin spacing the two.
        var header = new HorizontalStackLayout { Margin = new Thickness(0d, 5d, 5d, 5d) };
        header.Children.Add(calendarImage);
        header.Children.Add(entryTimeLabel);

        var diaryTextLabel = new Label
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Start,
            LineBreakMode = LineBreakMode.WordWrap,
            FontSize = 14d
        };
        diaryTextLabel.SetDynamicResource(VisualElement.StyleProperty, "BaseLabelStyle");
        diaryTextLabel.SetBinding(Label.TextProperty, new Binding("DiaryText"));
        diaryTextLabel.SetBinding(Element.AutomationIdProperty, new Binding("AutomationId", stringFormat: "Label_DiaryText_{0:A}"));

        // Top media tile
        var topShimmer = new SfShimmer { HeightRequest = 250d };
        topShimmer.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowTopImage"));
        topShimmer.SetBinding(SfShimmer.IsActiveProperty, new Binding("TopImage.IsLoading"));
        topShimmer.CustomView = CreateShimmerPlaceholder();

        var topGrid = new Grid
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        // The grid is bound to ShowTopImage as well as the shimmer, so the tile stays hidden even
        // after loading ends when there is no top image.
        topGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowTopImage"));
        topGrid.GestureRecognizers.Add(CreateMediaTapGesture("ViewBabyDiaryTopImageCommand"));
        var topImage = CreateMediaImage("TopImage", "Top");
        // The fixed 250 height matches the shimmer's height, so the tile keeps the same size when
        // the placeholder is replaced by the image.
        topImage.HeightRequest = 250d;
        topGrid.Children.Add(topImage);
        topGrid.Children.Add(CreatePlayIcon("TopImage", "Top"));
        topShimmer.Content = topGrid;

        // Bottom media tiles
        var bottomRow = new HorizontalStackLayout
        {
            HorizontalOptions = LayoutOptions.Fill,
            HeightRequest = 170d,
            Padding = new Thickness(0d)
        };
        // The row and both bottom shimmers are all bound to ShowBottomImages, so the whole bottom
        // strip shows or hides as one unit.
        bottomRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowBottomImages"));

        var leftShimmer = new SfShimmer
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        leftShimmer.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowBottomImages"));
        leftShimmer.SetBinding(SfShimmer.IsActiveProperty, new Binding("BottomLeftImage.IsLoading"));
        leftShimmer.CustomView = CreateShimmerPlaceholder();

        var leftGrid = new Grid
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        leftGrid.GestureRecognizers.Add(CreateMediaTapGesture("ViewBabyDiaryLeftImageCommand"));
        leftGrid.Children.Add(CreateMediaImage("BottomLeftImage", "Left"));
        leftGrid.Children.Add(CreatePlayIcon("BottomLeftImage", "Left"));
        leftShimmer.Content = leftGrid;
        bottomRow.Children.Add(leftShimmer);

        var rightShimmer = new SfShimmer
        {
            Type = ShimmerType.Video,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        rightShimmer.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowBottomImages"));
        rightShimmer.SetBinding(SfShimmer.IsActiveProperty, new Binding("BottomRightImage.IsLoading"));
        rightShimmer.CustomView = CreateShimmerPlaceholder();

        var rightGrid = new Grid
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        rightGrid.GestureRecognizers.Add(CreateMediaTapGesture("ViewBabyDiaryRightImageCommand"));
        rightGrid.Children.Add(CreateMediaImage("BottomRightImage", "Right"));
        rightGrid.Children.Add(CreatePlayIcon("BottomRightImage", "Right"));

        // This overlay sits on the bottom-right tile and shows RemainingImagesNumber on a dark
        // circle badge when HasRemainingImages is true.
        var remainingImagesGrid = new Grid();
        remainingImagesGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasRemainingImages"));

        var remainingImagesBadge = new Image
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
            Source = ImageSource.FromFile("opaqueblackcircle.png")
        };
        remainingImagesBadge.SetBinding(Element.AutomationIdProperty, new Binding("AutomationId", stringFormat: "Image_RightType_{0:A}"));
        remainingImagesBadge.Triggers.Add(new DataTrigger(typeof(Image))
        {
            Binding = new Binding("BottomRightImage.Type"),
            Value = BabyDiaryMediaType.Video
        });
        remainingImagesGrid.Children.Add(remainingImagesBadge);

        // The style is resolved once at build time; if the key is found in neither dictionary,
        // FindStaticResource returns null and the label keeps its default style.
        var remainingImagesLabel = new Label { Style = (Style)FindStaticResource("MoreImagesIconStyle") };
        remainingImagesLabel.SetBinding(Label.TextProperty, new Binding("RemainingImagesNumber"));
        AutomationProperties.SetIsInAccessibleTree(remainingImagesLabel, true);
        remainingImagesGrid.Children.Add(remainingImagesLabel);

        // The overlay is added after the image and play icon in the same grid cell, so it is drawn
        // on top of both.
        rightGrid.Children.Add(remainingImagesGrid);
        rightShimmer.Content = rightGrid;
        bottomRow.Children.Add(rightShimmer);

        // The negative horizontal padding lets the media block extend 12 units past its parent's
        // content area on each side.
        var media = new VerticalStackLayout { Padding = new Thickness(-12d, 0d) };
        media.Children.Add(topShimmer);
        media.Children.Add(bottomRow);

        var entryView = new VerticalStackLayout();
        entryView.Children.Add(header);
        entryView.Children.Add(diaryTextLabel);
        entryView.Children.Add(media);
        return entryView;
    }

    /// <summary>
    /// A new placeholder is built on every call because a view can have only one parent, so each
    /// shimmer needs its own instance.
    /// </summary>
    private static Grid CreateShimmerPlaceholder()
    {
        var placeholder = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
        placeholder.Children.Add(new ShimmerView
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        });
        return placeholder;
    }

    private TapGestureRecognizer CreateMediaTapGesture(string commandName)
    {
        var tapGesture = new TapGestureRecognizer();
        // The command is looked up on RootView's BindingContext, not on the item, and the item
        // itself is passed as the parameter; for example, "ViewBabyDiaryLeftImageCommand" becomes
        // the path "BindingContext.ViewBabyDiaryLeftImageCommand".
        tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext." + commandName, source: RootView));
        tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        return tapGesture;
    }

    /// <summary>
    /// mediaPath names the item property holding the media, so "BottomLeftImage" binds Source to
    /// "BottomLeftImage.Source" and the screen-reader description to "BottomLeftImage.AltText".
    /// </summary>
    private static Image CreateMediaImage(string mediaPath, string automationName)
    {
        var image = new Image
        {
            Margin = new Thickness(0d),
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Aspect = Aspect.AspectFill
        };
        image.SetBinding(Image.SourceProperty, new Binding(mediaPath + ".Source"));
        AutomationProperties.SetIsInAccessibleTree(image, true);
        image.SetBinding(SemanticProperties.DescriptionProperty, new Binding(mediaPath + ".AltText"));
        // automationName is spliced into the format, so "Left" produces the pattern
        // "Image_Left_{0:A}".
        image.SetBinding(Element.AutomationIdProperty, new Binding("AutomationId", stringFormat: "Image_" + automationName + "_{0:A}"));
        return image;
    }

    /// <summary>
    /// The play icon is visible by default and is hidden only when the media Type equals
    /// BabyDiaryMediaType.Image; any other Type value leaves it shown.
    /// </summary>
    private static Image CreatePlayIcon(string mediaPath, string automationName)
    {
        var playIcon = new Image
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
            Source = ImageSource.FromFile("play.png")
        };
        // Here the name is followed by "Play", so "Right" produces the pattern
        // "Image_RightPlay_{0:A}".
        playIcon.SetBinding(Element.AutomationIdProperty, new Binding("AutomationId", stringFormat: "Image_" + automationName + "Play_{0:A}"));

        var hideForImages = new DataTrigger(typeof(Image))
        {
            Binding = new Binding(mediaPath + ".Type"),
            Value = BabyDiaryMediaType.Image
        };
        // When the trigger's condition stops matching, the setter is undone and the icon becomes
        // visible again.
        hideForImages.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
        playIcon.Triggers.Add(hideForImages);
        return playIcon;
    }

    /// <summary>
    /// Looks in this view's own Resources first and then in the application's resources, returning
    /// null when neither has the key. Unlike a dynamic resource, the value is read only once, so
    /// later changes to the dictionary do not reach views already built.
    /// </summary>
    private object FindStaticResource(string key)
    {
        // Both lookups are guarded against a null dictionary or a null current application, so a
        // missing source is skipped instead of throwing.
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}
