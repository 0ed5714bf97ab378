/*
 * Builds the tour page in code as a logo row, a swipeable carousel of slides bound to the view
 * model's tour items, and a footer. The footer holds a skip button bound to the close command,
 * plus back and next buttons around the carousel's indicator.
 */
using BadgerNotes.ViewModels;
using LocalizationResourceManager.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Syncfusion.Maui.Buttons;

namespace BadgerNotes.Views;

public partial class SystemTourPage : ContentPage
{
    private CarouselView Carousel;
    private SfButton SkipButton;
    private Button BackButton;
    private IndicatorView Indicator;
    private Button NextButton;

    private void InitializeComponent()
    {
        Carousel = new CarouselView();
        SkipButton = new SfButton();
        BackButton = new Button();
        Indicator = new IndicatorView();
        NextButton = new Button();

        SetValue(Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, false);
        NavigationPage.SetHasNavigationBar(this, false);
        SetDynamicResource(BackgroundColorProperty, "HighlightAlt");

        var rootGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            },
            Margin = new Thickness(0, 15)
        };

        var logo = new Image
        {
            Scale = 0.75,
            Source = ImageSource.FromFile("badgertextlogo.png"),
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            AutomationId = "Badger Notes Logo"
        };
        Grid.SetRow(logo, 0);
        AutomationProperties.SetIsInAccessibleTree(logo, true);
        rootGrid.Children.Add(logo);

        Grid.SetRow(Carousel, 1);
        Carousel.SetBinding(ItemsView.ItemsSourceProperty, nameof(SystemTourPageViewModel.SystemTourItems));
        Carousel.IndicatorView = Indicator;
        Carousel.Loop = false;
        Carousel.Scrolled += CarouselView_OnScrolled;
        Carousel.IsSwipeEnabled = true;
        var itemTemplateLoader = new ItemTemplateLoader { root = this };
        Carousel.ItemTemplate = new DataTemplate(itemTemplateLoader.LoadDataTemplate);
        rootGrid.Children.Add(Carousel);

        var footerGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Star)
            }
        };
        Grid.SetRow(footerGrid, 2);

        SkipButton.Margin = new Thickness(0, 0, 0, 15);
        Grid.SetRow(SkipButton, 0);
        SkipButton.SetBinding(SfButton.CommandProperty, nameof(SystemTourPageViewModel.CloseCommand));
        SkipButton.SetDynamicResource(VisualElement.StyleProperty, "ActionFlatButtonStyle");
        SkipButton.FontSize = 17;
        SkipButton.SetDynamicResource(SfButton.TextColorProperty, "Grey3");
        SkipButton.AutomationId = "Skip tour button";
        AutomationProperties.SetIsInAccessibleTree(SkipButton, true);
        SkipButton.SetBinding(SfButton.TextProperty, ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "GenericSkip" }).ProvideValue(null!));
        footerGrid.Children.Add(SkipButton);

        var navigationStack = new HorizontalStackLayout
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.End,
            Margin = new Thickness(0),
            Spacing = 20
        };
        Grid.SetRow(navigationStack, 1);

        BackButton.Clicked += Back_OnClicked;
        BackButton.Opacity = 0;
        BackButton.SetDynamicResource(VisualElement.StyleProperty, "NonSfPopupActionFlatButtonStyle");
        BackButton.FontSize = 17;
        BackButton.FontFamily = (string)Application.Current!.Resources["FontAwesomeProRegular"];
        BackButton.SetDynamicResource(Button.TextColorProperty, "Grey3");
        BackButton.AutomationId = "Back button";
        AutomationProperties.SetIsInAccessibleTree(BackButton, true);
        BackButton.SetDynamicResource(Button.TextProperty, "ChevronLeft");
        navigationStack.Children.Add(BackButton);

        Indicator.SetDynamicResource(IndicatorView.IndicatorColorProperty, "Grey4");
        Indicator.SetDynamicResource(IndicatorView.SelectedIndicatorColorProperty, "Highlight");
        Indicator.VerticalOptions = LayoutOptions.Center;
        navigationStack.Children.Add(Indicator);

        NextButton.Clicked += Next_OnClicked;
        NextButton.SetDynamicResource(VisualElement.StyleProperty, "NonSfPopupActionFlatButtonStyle");
        NextButton.FontSize = 17;
        NextButton.FontFamily = (string)Application.Current!.Resources["FontAwesomeProRegular"];
        NextButton.AutomationId = "Next button";
        AutomationProperties.SetIsInAccessibleTree(NextButton, true);
        NextButton.SetDynamicResource(Button.TextColorProperty, "NonSfPopupActionFlatButtonStyle");
        NextButton.SetDynamicResource(Button.TextProperty, "ChevronRight");
        navigationStack.Children.Add(NextButton);

        footerGrid.Children.Add(navigationStack);
        rootGrid.Children.Add(footerGrid);

        Content = rootGrid;
    }

    /// <summary>
    /// Makes the carousel's slides: SystemTourPage.xaml holds one slide, bound to its SystemTourItem.
    /// </summary>
    private sealed class ItemTemplateLoader
    {
        private static string _slideXaml;

        internal SystemTourPage root;

        internal object LoadDataTemplate()
        {
            // The embedded slide XAML is read once and cached in a static field that every loader
            // shares.
            if (_slideXaml == null)
            {
                using var reader = new StreamReader(typeof(SystemTourPage).Assembly.GetManifestResourceStream("BadgerNotes.Views.SystemTourPage.xaml")!);
                _slideXaml = reader.ReadToEnd();
            }

            // The slide's page only carries the layout: its content is the slide.
            var slide = new ContentPage().LoadFromXaml(_slideXaml);
            var content = slide.Content;
            // Detaching the content from the temporary page lets the carousel host it.
            slide.Content = null;
            return content;
        }
    }
}
