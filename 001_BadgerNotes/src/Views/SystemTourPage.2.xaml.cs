using BadgerNotes.ViewModels;
using LocalizationResourceManager.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Syncfusion.Maui.Buttons;

namespace BadgerNotes.Views;

public partial class SystemTourPage : ContentPage
{
    public SystemTourPage()
    {
        InitializeComponent();
        this.SetOnAppTheme<Color>(BackgroundColorProperty, Colors.White, Color.FromArgb("#121212"));
        this.SetOnAppThemeDynamicResource(BackgroundColorProperty, Styles.SecondaryHighlightColorStyleKey, Styles.SecondaryBackgroundColorDarkStyleKey);
    }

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

    private void Back_OnClicked(object? sender, EventArgs e)
    {
        // Stepping back always restores the right chevron on the next button.
        Carousel.Position--;
        NextButton.Text = "Next";
        NextButton.SetDynamicResource(Button.TextProperty, "ChevronRight");
    }

    private void Next_OnClicked(object? sender, EventArgs e)
    {
        switch (Carousel.Position)
        {
            case 2:
                NextButton.Text = "Back";
                NextButton.SetDynamicResource(Button.TextProperty, "ChevronLeft");
                break;
        }
        // Position 5 is treated as the final slide, where Next does nothing. Any other position
        // advances one slide.
        switch (Carousel.Position)
        {
            case 5:
                return;
            default:
                Carousel.Position++;
                break;
        }
    }

    /// <summary>
    /// Shows the back button once any slide after the first is visible and hides it again on the
    /// first. Opacity is only written when it must flip, so repeated scroll events leave it
    /// untouched.
    /// </summary>
    private void CarouselView_OnScrolled(object? sender, ItemsViewScrolledEventArgs e)
    {
        if(BackButton.Opacity == 0 && e.FirstVisibleItemIndex > 0)
        {
            BackButton.Opacity = 1;
        }
        else if(BackButton.Opacity == 1 && e.FirstVisibleItemIndex <= 0)
        {
            BackButton.Opacity = 0;
        }
    }


}
