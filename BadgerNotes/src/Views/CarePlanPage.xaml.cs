/*
 * Builds the care plan page in code: a header with the title and a message bell with an unread
 * badge, then a tab view of timelines, pre-booking cards, an error label and a busy spinner, all
 * bound to CarePlanPageViewModel. When the bound Babies list changes, UpdateBabyTimelines asks the
 * view model to refresh and then ShowTimelines rebuilds the tabs from the view model's timelines.
 * OnSizeAllocated works out the badge width from the unread count and passes it to the view model.
 * A tab switch saves and closes expandable tabs unless the record is read-only, and Destroy
 * detaches that handler.
 */
using Priderel.Shared.Mobile.Framework.CustomControls;
using Microsoft.Maui.Graphics.Platform;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Resources.Strings;
using BadgerNotes.ViewModels;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.TabView;
using Priderel.Shared.Mobile.Framework.CustomControls.FlyoutView;
using Microsoft.Maui.Devices;
using Prism.Navigation;
using Color = Microsoft.Maui.Graphics.Color;
using Priderel.PatientPortal.ServiceModels.BabiesTimeline;

namespace BadgerNotes.Views;

/// <summary>
/// Page to display the timeline view
/// </summary>
public partial class CarePlanPage : ContentPage, IDestructible
{
    /// <summary>
    /// Holds the last layout state, so the badge width is pushed to the view model only when the
    /// state changes.
    /// </summary>
    private ViewState _currentViewState;

    private CarePlanPage RootPage;

    /// <summary>
    /// Created in InitializeComponent with one plan tab. ShowTimelines keeps that first tab and
    /// rebuilds every tab after it.
    /// </summary>
    private SfTabView TabView;

    /// <summary>
    /// Null until a CarePlanPageViewModel becomes the binding context. Members that use ViewModel!
    /// assume it is already set.
    /// </summary>
    public CarePlanPageViewModel? ViewModel => BindingContext as CarePlanPageViewModel;

    /// <summary>
    /// propertyChanged fires only when the new value differs from the old one, so assigning the
    /// same list instance again does not refresh the timelines.
    /// </summary>
    public static readonly BindableProperty BabyListProperty = BindableProperty.Create(
        nameof(BabyList),
        typeof(List<BabyModel>),
        typeof(CarePlanPage),
        new List<BabyModel>(),
        propertyChanged: BabyListChanged
    );

    public List<BabyModel> BabyList
    {
        get => (List<BabyModel>)GetValue(BabyListProperty);
        set => SetValue(BabyListProperty, value);
    }

    private static void BabyListChanged(BindableObject bindable, object? oldValue, object? newValue)
    {
        if (bindable is not CarePlanPage page)
            return;

        // A null or non-list value is ignored, so clearing the binding does not refresh the
        // timelines.
        if (newValue is not List<BabyModel> babyList)
            return;

        // Runs on every new list assignment, including the one the Babies binding makes when the
        // binding context arrives.
        page.UpdateBabyTimelines();
    }

    /// <summary>
    /// No default is given, so the value stays default(Guid) until the PregnancyEntityId binding
    /// supplies one.
    /// </summary>
    public static readonly BindableProperty PregnancyEntityIdProperty = BindableProperty.Create(
        nameof(PregnancyEntityId),
        typeof(Guid),
        typeof(CarePlanPage)
    );

    public Guid PregnancyEntityId
    {
        get => (Guid)GetValue(PregnancyEntityIdProperty);
        set => SetValue(PregnancyEntityIdProperty, value);
    }

    /// <summary>
    /// Initialises a new instance of the <see cref="CarePlanPage"/> class.
    /// </summary>
    public CarePlanPage()
    {
        // Calls the private InitializeComponent below, which builds the whole tree in code. Its
        // MemberNotNull attribute lets the compiler treat RootPage and TabView as set once the
        // constructor returns.
        InitializeComponent();
    }

    /// <summary>
    /// Builds the page layout and its bindings.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(RootPage), nameof(TabView))]
    private void InitializeComponent()
    {
        RootPage = this;

        SetValue(Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
        NavigationPage.SetHasNavigationBar(this, false);
        this.SetBinding(TitleProperty, nameof(CarePlanPageViewModel.Title));
        this.SetBinding(BabyListProperty, nameof(CarePlanPageViewModel.Babies));
        this.SetBinding(PregnancyEntityIdProperty, nameof(CarePlanPageViewModel.PregnancyEntityId));

        var rootGrid = new Grid
        {
            RowSpacing = 0,
            RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star) }
        };
        rootGrid.SetDynamicResource(BackgroundColorProperty, "ScrollViewBackgroundColor");

        // Header: title and message inbox bell
        var notificationGrid = new Grid();
        AutomationProperties.SetIsInAccessibleTree(notificationGrid, true);
        notificationGrid.SetBinding(IsVisibleProperty, nameof(CarePlanPageViewModel.ShowNotificationBell));
        var inboxTap = new TapGestureRecognizer();
        inboxTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(CarePlanPageViewModel.OpenMessageInboxCommand));
        notificationGrid.GestureRecognizers.Add(inboxTap);

        var bellButton = new SfButton { FontSize = 20 };
        bellButton.SetBinding(SfButton.CommandProperty, nameof(CarePlanPageViewModel.OpenMessageInboxCommand));
        bellButton.SetDynamicResource(SfButton.TextProperty, "Bell");
        bellButton.SetDynamicResource(StyleProperty, "NavigationBarButtonStyle");
        SemanticProperties.SetDescription(bellButton, "Notification inbox");
        SemanticProperties.SetHint(bellButton, "Double tap to activate.");
        notificationGrid.Children.Add(bellButton);

        var unreadBadge = new Frame
        {
            HasShadow = false,
            BackgroundColor = GetStaticResource<Color>("ErrorRed"),
            CornerRadius = 10,
            HeightRequest = 20,
            VerticalOptions = LayoutOptions.Start,
            HorizontalOptions = LayoutOptions.Center,
            Margin = new Thickness(23, 0, 0, 0)
        };
        if (DeviceInfo.Platform == DevicePlatform.iOS)
            unreadBadge.Padding = new Thickness(3, 3, 2, 2);
        else if (DeviceInfo.Platform == DevicePlatform.Android)
            unreadBadge.Padding = new Thickness(3, 0, 2, 2);
        unreadBadge.SetBinding(IsVisibleProperty, nameof(CarePlanPageViewModel.HasUnreadMessages));
        unreadBadge.SetBinding(WidthRequestProperty, nameof(CarePlanPageViewModel.BadgeWidthRequest));

        var unreadCountLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            FontAttributes = FontAttributes.Bold,
            TextColor = Colors.White,
            FontSize = 13
        };
        unreadCountLabel.SetBinding(Label.TextProperty, nameof(CarePlanPageViewModel.UnreadMessagesCount));
        SemanticProperties.SetHint(unreadCountLabel, "New message.");
        unreadBadge.Content = unreadCountLabel;
        notificationGrid.Children.Add(unreadBadge);

        var titleLabel = new Label();
        titleLabel.SetDynamicResource(StyleProperty, "TabLabel");
        var carePlanTitleTrigger = new DataTrigger(typeof(Label))
        {
            Binding = new Binding("CareRecordType"),
            Value = CareRecordType.MaternityNotes
        };
        carePlanTitleTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = AppResources.CarePlanPageTitle });
        titleLabel.Triggers.Add(carePlanTitleTrigger);
        var timelineTitleTrigger = new DataTrigger(typeof(Label))
        {
            Binding = new Binding("CareRecordType"),
            Value = CareRecordType.BabyDiary
        };
        timelineTitleTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = AppResources.TimelinePageTitle });
        titleLabel.Triggers.Add(timelineTitleTrigger);

        var titleView = new FlyoutTitleView();
        Grid.SetRow(titleView, 0);
        titleView.SetValue(FlyoutTitleView.TrailingViewProperty, notificationGrid);
        titleView.SetValue(FlyoutTitleView.ContentProperty, titleLabel);
        rootGrid.Children.Add(titleView);

        // Plan tab
        TabView = new SfTabView { TabBarHeight = 0 };
        Grid.SetRow(TabView, 1);
        TabView.SelectionChanged += TabView_OnSelectionChanged;
        TabView.SetDynamicResource(SfTabView.IndicatorBackgroundProperty, "Highlight");
        TabView.SetBinding(IsVisibleProperty, nameof(CarePlanPageViewModel.ShowTimeline));
        var myPlanTab = new SfTabItem { Header = AppResources.MyPlanTabTitle, FontSize = 17 };
        myPlanTab.SetDynamicResource(SfTabItem.TextColorProperty, "HeaderGrey");
        TabView.Items.Add(myPlanTab);
        rootGrid.Children.Add(TabView);

        FrameWithShadow CreateCard(string visibilityPath)
        {
            var card = new FrameWithShadow
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 0, 20),
                CornerRadius = 0,
                HasShadow = true
            };
            card.SetDynamicResource(BackgroundColorProperty, "HighlightAlt");
            card.SetBinding(IsVisibleProperty, visibilityPath);
            return card;
        }

        VerticalStackLayout CreateCardLayout() => new VerticalStackLayout { Margin = new Thickness(12, 12, 0, 12), Spacing = 12 };

        Label CreateHeading(string text)
        {
            var heading = new Label { Text = text, FontSize = 20, FontAttributes = FontAttributes.Bold };
            heading.SetDynamicResource(StyleProperty, "BaseLabelStyle");
            heading.SetDynamicResource(Label.TextColorProperty, "QuestionGrey");
            return heading;
        }

        Label CreateIntro(string text)
        {
            var intro = new Label { Text = text, FontSize = 14, Margin = new Thickness(0, 0, 12, 0) };
            intro.SetDynamicResource(StyleProperty, "BaseLabelStyle");
            intro.SetDynamicResource(Label.TextColorProperty, "TextGrey");
            return intro;
        }

        // Pre-booking and appointments
        var preBookingLayout = new VerticalStackLayout();
        Grid.SetRow(preBookingLayout, 1);
        preBookingLayout.SetBinding(IsVisibleProperty, nameof(CarePlanPageViewModel.ShowPreBooking));
        var preBookingContent = new VerticalStackLayout { Margin = new Thickness(0) };

        var questionnaireCard = CreateCard(nameof(CarePlanPageViewModel.ShowQuestionnaireLink));
        var questionnaireLayout = CreateCardLayout();
        questionnaireLayout.Children.Add(CreateHeading(AppResources.PreBookingQuestionnaireTitle));
        questionnaireLayout.Children.Add(CreateIntro(AppResources.PreBookingQuestionnaireIntroText));
        questionnaireLayout.Children.Add(new BoxView
        {
            Style = GetStaticResource<Style>("SeparatorBoxViewStyle"),
            Margin = new Thickness(0)
        });

        var questionnaireLinkGrid = new Grid
        {
            RowSpacing = 3,
            RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto) },
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(40)),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(30))
            }
        };
        var questionnaireTap = new TapGestureRecognizer();
        questionnaireTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(CarePlanPageViewModel.NavigateToPreBookingQuestionnairePageCommand));
        questionnaireTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        questionnaireLinkGrid.GestureRecognizers.Add(questionnaireTap);

        var questionnaireIconSource = new FontImageSource
        {
            Size = 20,
            FontFamily = GetStaticResource<string>("FontAwesomeProRegular")
        };
        questionnaireIconSource.SetDynamicResource(FontImageSource.ColorProperty, "Highlight");
        questionnaireIconSource.SetDynamicResource(FontImageSource.GlyphProperty, "FileSignature");
        questionnaireLinkGrid.Children.Add(new Image
        {
            HeightRequest = 20,
            WidthRequest = 20,
            Margin = new Thickness(5),
            VerticalOptions = LayoutOptions.Start,
            HorizontalOptions = LayoutOptions.Start,
            Source = questionnaireIconSource
        });

        var questionnaireLinkLabel = new Label
        {
            Style = GetStaticResource<Style>("BaseLabelStyle"),
            Margin = new Thickness(0, 3, 0, 0),
            FontSize = 16,
            Text = AppResources.PrebookingQuestionnaireLinkText
        };
        Grid.SetColumn(questionnaireLinkLabel, 1);
        questionnaireLinkLabel.SetDynamicResource(Label.TextColorProperty, "TextGrey");
        AutomationProperties.SetIsInAccessibleTree(questionnaireLinkLabel, true);
        questionnaireLinkGrid.Children.Add(questionnaireLinkLabel);

        var chevronSource = new FontImageSource
        {
            Size = 30,
            FontFamily = GetStaticResource<string>("FontAwesomeProLight")
        };
        chevronSource.SetDynamicResource(FontImageSource.ColorProperty, "Highlight");
        chevronSource.SetDynamicResource(FontImageSource.GlyphProperty, "ChevronRight");
        var chevronImage = new Image
        {
            HeightRequest = 20,
            WidthRequest = 20,
            Margin = new Thickness(0, 0, 10, 0),
            InputTransparent = true,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Start,
            Source = chevronSource
        };
        Grid.SetColumn(chevronImage, 2);
        questionnaireLinkGrid.Children.Add(chevronImage);

        questionnaireLayout.Children.Add(questionnaireLinkGrid);
        questionnaireCard.Content = questionnaireLayout;
        preBookingContent.Children.Add(questionnaireCard);

        var disabledCard = CreateCard(nameof(CarePlanPageViewModel.ShowPreBookingDisabledMessage));
        AutomationProperties.SetIsInAccessibleTree(disabledCard, true);
        var disabledLayout = CreateCardLayout();
        var disabledHeading = CreateHeading(AppResources.PreBookingQuestionnaireDisabledTitle);
        AutomationProperties.SetIsInAccessibleTree(disabledHeading, true);
        disabledLayout.Children.Add(disabledHeading);
        var disabledIntro = CreateIntro(AppResources.PreBookingQuestionnaireDisabledIntroText);
        AutomationProperties.SetIsInAccessibleTree(disabledIntro, true);
        disabledLayout.Children.Add(disabledIntro);
        disabledCard.Content = disabledLayout;
        preBookingContent.Children.Add(disabledCard);

        var appointmentsCard = CreateCard(nameof(CarePlanPageViewModel.ShowAppointments));
        var appointmentsLayout = CreateCardLayout();
        appointmentsLayout.Children.Add(CreateHeading(AppResources.AppointmentsLabel));
        var appointmentsDivider = new BoxView { HeightRequest = 1, Margin = new Thickness(6, 0, 0, 0) };
        appointmentsDivider.SetDynamicResource(BackgroundColorProperty, "DividerGrey");
        appointmentsLayout.Children.Add(appointmentsDivider);
        var appointmentsList = new VerticalStackLayout();
        appointmentsList.SetBinding(BindableLayout.ItemsSourceProperty, nameof(CarePlanPageViewModel.Appointments));
        BindableLayout.SetItemTemplate(appointmentsList, LoadDataTemplate());
        appointmentsLayout.Children.Add(appointmentsList);
        appointmentsCard.Content = appointmentsLayout;
        preBookingContent.Children.Add(appointmentsCard);

        var preBookingScrollView = new CustomScrollView { Content = preBookingContent };
        preBookingLayout.Children.Add(preBookingScrollView);
        rootGrid.Children.Add(preBookingLayout);

        // Error message
        var errorLabel = new Label
        {
            Text = AppResources.TimelineErrorRetrievingData,
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            HorizontalTextAlignment = TextAlignment.Center
        };
        Grid.SetRow(errorLabel, 1);
        errorLabel.SetBinding(IsVisibleProperty, nameof(CarePlanPageViewModel.HasError));
        errorLabel.SetDynamicResource(StyleProperty, "WarningLabelStyle");
        AutomationProperties.SetIsInAccessibleTree(errorLabel, true);
        rootGrid.Children.Add(errorLabel);

        // Busy indicator
        var busyLayout = new Microsoft.Maui.Controls.Compatibility.RelativeLayout
        {
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand
        };
        Grid.SetRow(busyLayout, 1);
        var busyStack = new StackLayout { Padding = new Thickness(12) };
        busyStack.SetBinding(IsVisibleProperty, nameof(CarePlanPageViewModel.Busy));
        var spinner = new ActivityIndicator
        {
            Style = GetStaticResource<Style>("SpinnerStyle"),
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(0)
        };
        spinner.SetBinding(ActivityIndicator.IsRunningProperty, nameof(CarePlanPageViewModel.Busy));
        spinner.SetBinding(IsVisibleProperty, nameof(CarePlanPageViewModel.Busy));
        busyStack.Children.Add(spinner);
        ((ICollection<View>)busyLayout.Children).Add(busyStack);
        rootGrid.Children.Add(busyLayout);

        Content = rootGrid;
    }

    /// <summary>
    /// Needs Application.Current to be set, and throws if the key is missing or the resource is not
    /// of type T.
    /// </summary>
    private static T GetStaticResource<T>(string key) => (T)Application.Current!.Resources[key];

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        // Size can be allocated before the binding context is set, so there is nothing to update
        // yet.
        if (ViewModel is null)
            return;

        // For an unread count of "7" the width is 20. For "12" it is 28, and for "123" it is 36.
        var viewState = GetViewState(width, height);

        // Layout passes repeat often, so the badge width is written only when the computed state
        // differs.
        if (viewState != _currentViewState)
        {
            _currentViewState = viewState;
            // ViewState is a record, so the check above compares widths by value and not by
            // reference.
            ViewModel.BadgeWidthRequest = _currentViewState.BadgeWidthRequest;
        }
    }

    public void Destroy()
    {
        // Prism calls this on teardown; detaching the handler stops the tab view from keeping this
        // page alive.
        TabView.SelectionChanged -= TabView_OnSelectionChanged;
    }

    /// <summary>
    /// Called when [tab selection changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="TabSelectionChangedEventArgs"/> instance containing the event data.</param>
    private async void TabView_OnSelectionChanged(object? sender, TabSelectionChangedEventArgs e)
    {
        // Read-only records have nothing to save, so open tabs are left as they are.
        if (!ViewModel!.IsReadonly)
            await ViewModel.SaveAndCloseExpandableTabs();
    }

    /// <summary>
    /// Called when a baby's timeline is changed on the baby selector page.
    /// </summary>
    public async void UpdateBabyTimelines()
    {
        // This is async void, so an exception here goes unobserved by the caller.
        await ViewModel!.UpdateBabyTimelines();
        // This runs only after the await completes, so the tabs are built from the refreshed
        // PregnancyTimeline and BabyTimelines.
        ShowTimelines();
    }

    /// <summary>
    /// The record's own timeline in the plan tab, then a tab for each baby's timeline; the tab bar
    /// shows only when there is more than one tab.
    /// </summary>
    private void ShowTimelines()
    {
        static Timeline CreateTimeline(TimelineViewModel viewModel) => new()
        {
            TimelineType = viewModel.TimelineType,
            PregnancyEntityId = viewModel.PregnancyEntityId,
            BabyEntityId = viewModel.BabyEntityId,
            // Set last: the view hands its ids to the view model when its binding context arrives.
            BindingContext = viewModel
        };

        // Removing from index 1 while more than one item remains leaves only the plan tab, so no
        // baby tabs from an earlier list survive.
        while (TabView.Items.Count > 1)
            TabView.Items.RemoveAt(1);
        // The plan tab gets a new Timeline each time, bound to the pregnancy timeline's view
        // model.
        TabView.Items[0].Content = CreateTimeline(ViewModel!.PregnancyTimeline);
        foreach (var babyTimeline in ViewModel.BabyTimelines)
        {
            // Each baby gets its own tab headed by that timeline's Title, with a new Timeline view
            // as its content.
            var babyTab = new SfTabItem { Header = babyTimeline.Title, FontSize = 17, Content = CreateTimeline(babyTimeline) };
            babyTab.SetDynamicResource(SfTabItem.TextColorProperty, "HeaderGrey");
            TabView.Items.Add(babyTab);
        }
        // With at least one baby timeline the tab bar is 48 high. With none it is hidden at 0, and
        // only the plan tab shows.
        TabView.TabBarHeight = ViewModel.BabyTimelines.Count > 0 ? 48 : 0;
    }

    /// <summary>
    /// The badge widens with the number of digits of the unread count, so the count fits it.
    /// </summary>
    private ViewState GetViewState(double width, double height) => new(20 + 8 * (ViewModel!.UnreadMessagesCount.Length - 1));

    private sealed record ViewState(double BadgeWidthRequest);
}
