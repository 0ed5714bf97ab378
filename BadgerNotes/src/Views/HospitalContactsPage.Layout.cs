/*
 * Builds the hospital contacts page in code: a title bar with a back button sits above a scrolling
 * grid. The grid holds a contact-numbers card, a named-midwife card, an error label and a spinner,
 * each shown or hidden by bindings.
 */
using BadgerNotes.Converters;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Resources.Strings;
using Syncfusion.Maui.Buttons;
using Priderel.Shared.Mobile.Framework.CustomControls;
using iOSPage = Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page;

namespace BadgerNotes.Views;

public partial class HospitalContactsPage : ContentPage
{
    private HospitalContactsPage RootPage;

    public HospitalContactsPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The page's Resources is replaced here with only HospitalNumbersConverter, so every other
    /// FindStaticResource key falls through to the application dictionary.
    /// </summary>
    private void InitializeComponent()
    {
        RootPage = this;
        if (StyleId == null)
        {
            StyleId = "RootPage";
        }

        Resources = new ResourceDictionary
        {
            { "HospitalNumbersConverter", new HospitalNumbersConverter() }
        };

        SetValue(iOSPage.UseSafeAreaProperty, true);
        NavigationPage.SetHasNavigationBar(this, false);
        SetDynamicResource(BackgroundColorProperty, "DefaultBackgroundColor");

        var rootGrid = new Grid
        {
            RowSpacing = 0,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            }
        };
        rootGrid.SetDynamicResource(BackgroundColorProperty, "ScrollViewBackgroundColor");

        var backButton = new SfButton
        {
            Style = (Style)FindStaticResource("NavigationBarButtonStyle"),
            Text = (string)FindStaticResource("ChevronLeft"),
            AutomationId = "BackButton"
        };
        backButton.SetBinding(SfButton.CommandProperty, "BackCommand");
        AutomationProperties.SetIsInAccessibleTree(backButton, true);

        var titleView = new TitleView();
        Grid.SetRow(titleView, 0);
        titleView.SetValue(TitleView.TitleProperty, AppResources.HospitalContactsPageTitle);
        titleView.SetValue(TitleView.LeadingViewProperty, backButton);
        rootGrid.Children.Add(titleView);

        var scrollView = new CustomScrollView();
        Grid.SetRow(scrollView, 1);
        scrollView.SetDynamicResource(BackgroundColorProperty, "ScrollViewBackgroundColor");

        var contentGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            }
        };

        // Hospital contact numbers
        var contactsFrame = new FrameWithShadow
        {
            Padding = new Thickness(0),
            HasShadow = true
        };
        contactsFrame.SetBinding(IsVisibleProperty, "ShowHospitalContacts");
        Grid.SetRow(contactsFrame, 0);

        var contactsStack = new StackLayout
        {
            Spacing = 0,
            Padding = new Thickness(12, 12, 1, 12)
        };

        var contactsHeaderGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(18)),
                new ColumnDefinition(GridLength.Star)
            },
            ColumnSpacing = 6,
            Margin = new Thickness(0, 15)
        };

        var contactsIconSource = new FontImageSource
        {
            Size = 18,
            FontFamily = (string)FindStaticResource("FontAwesomeProSolid"),
            Glyph = (string)FindStaticResource("PhoneAlt")
        };
        contactsIconSource.SetDynamicResource(FontImageSource.ColorProperty, "BuddySecondary");
        var contactsIcon = new Image { Source = contactsIconSource };
        Grid.SetColumn(contactsIcon, 0);
        contactsHeaderGrid.Children.Add(contactsIcon);

        var contactsHeaderLabel = new Label
        {
            Style = (Style)FindStaticResource("SectionHeaderLabel"),
            LineBreakMode = LineBreakMode.TailTruncation
        };
        Grid.SetColumn(contactsHeaderLabel, 1);
        contactsHeaderLabel.Triggers.Add(new DataTrigger(typeof(Label))
        {
            Binding = new Binding("RecordType"),
            Value = CareRecordType.MaternityNotes,
            Setters = { new Setter { Property = Label.TextProperty, Value = AppResources.MaternityTelephoneNumbers } }
        });
        contactsHeaderLabel.Triggers.Add(new DataTrigger(typeof(Label))
        {
            Binding = new Binding("RecordType"),
            Value = CareRecordType.BabyDiary,
            Setters = { new Setter { Property = Label.TextProperty, Value = AppResources.NeonatalTelephonNumbers } }
        });
        contactsHeaderGrid.Children.Add(contactsHeaderLabel);
        contactsStack.Children.Add(contactsHeaderGrid);

        var contactNumbersLayout = new StackLayout
        {
            Spacing = 12,
            Margin = new Thickness(0)
        };
        contactNumbersLayout.SetBinding(BindableLayout.ItemsSourceProperty, "HospitalContacts.ContactNumbers");
        BindableLayout.SetItemTemplate(contactNumbersLayout, new DataTemplate(LoadContactNumberTemplate));
        contactsStack.Children.Add(contactNumbersLayout);

        contactsFrame.Content = contactsStack;
        contentGrid.Children.Add(contactsFrame);

        // Named midwife
        var midwifeFrame = new FrameWithShadow
        {
            Margin = new Thickness(0, 20),
            Padding = new Thickness(0),
            HasShadow = true
        };
        midwifeFrame.SetBinding(IsVisibleProperty, "ShowMidwife");
        Grid.SetRow(midwifeFrame, 1);

        var midwifeOuterStack = new StackLayout();

        var midwifeDivider = new BoxView { HeightRequest = 1 };
        midwifeDivider.SetDynamicResource(BoxView.ColorProperty, "BorderColor");
        midwifeOuterStack.Children.Add(midwifeDivider);

        var midwifeStack = new StackLayout
        {
            Spacing = 12,
            Padding = new Thickness(12, 12, 1, 20)
        };

        var midwifeHeaderGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(18)),
                new ColumnDefinition(GridLength.Star)
            },
            ColumnSpacing = 6,
            Margin = new Thickness(0)
        };

        var midwifeIconSource = new FontImageSource
        {
            Size = 18,
            FontFamily = (string)FindStaticResource("FontAwesomeProSolid"),
            Glyph = (string)FindStaticResource("PhoneAlt")
        };
        midwifeIconSource.SetDynamicResource(FontImageSource.ColorProperty, "BuddySecondary");
        var midwifeIcon = new Image { Source = midwifeIconSource };
        Grid.SetColumn(midwifeIcon, 0);
        midwifeHeaderGrid.Children.Add(midwifeIcon);

        var midwifeHeaderLabel = new Label
        {
            Style = (Style)FindStaticResource("SectionHeaderLabel"),
            Text = AppResources.NamedMidwifeNumber,
            LineBreakMode = LineBreakMode.TailTruncation
        };
        Grid.SetColumn(midwifeHeaderLabel, 1);
        midwifeHeaderGrid.Children.Add(midwifeHeaderLabel);
        midwifeStack.Children.Add(midwifeHeaderGrid);

        var noContactsLabel = new Label
        {
            Margin = new Thickness(0, 20),
            Text = AppResources.NoHospitalContactsFound,
            FontSize = 14
        };
        noContactsLabel.SetBinding(IsVisibleProperty, new Binding("HasMidwife", converter: (IValueConverter)FindStaticResource("InverseBoolConverter")));
        noContactsLabel.SetDynamicResource(Label.TextColorProperty, "LabelColour");
        AutomationProperties.SetIsInAccessibleTree(noContactsLabel, true);
        midwifeStack.Children.Add(noContactsLabel);

        var midwifeDetailsGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(10)),
                new ColumnDefinition(GridLength.Star)
            },
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(new GridLength(5)),
                new RowDefinition(GridLength.Star)
            },
            Margin = new Thickness(0, 12)
        };
        midwifeDetailsGrid.SetBinding(IsVisibleProperty, "HasMidwife");

        var midwifeNameRow = new HorizontalStackLayout();

        var midwifeNameLabel = new Label
        {
            Margin = new Thickness(0, 1, 0, 0),
            Style = (Style)FindStaticResource("LeafletTitle")
        };
        midwifeNameLabel.SetBinding(Label.TextProperty, "HospitalContacts.NamedMidwife");
        midwifeNameRow.Children.Add(midwifeNameLabel);

        var separatorLabel = new Label
        {
            Text = " | ",
            FontSize = 17,
            FontAttributes = FontAttributes.None
        };
        separatorLabel.SetDynamicResource(Label.TextColorProperty, "LabelColour");
        separatorLabel.SetBinding(IsVisibleProperty, "HasMidwifeNumber");
        midwifeNameRow.Children.Add(separatorLabel);

        var midwifeNumberLabel = new Label
        {
            Margin = new Thickness(0, 3, 0, 0),
            FontSize = 14,
            FontAttributes = FontAttributes.Bold,
            TextDecorations = TextDecorations.Underline,
            LineBreakMode = LineBreakMode.TailTruncation
        };
        midwifeNumberLabel.SetBinding(Label.TextProperty, "HospitalContacts.MidwifeNumber");
        midwifeNumberLabel.SetDynamicResource(Label.TextColorProperty, "Highlight");
        var callTap = new TapGestureRecognizer();
        callTap.SetBinding(TapGestureRecognizer.CommandProperty, "MakeCallCommand");
        callTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "HospitalContacts.MidwifeNumber");
        midwifeNumberLabel.GestureRecognizers.Add(callTap);
        midwifeNameRow.Children.Add(midwifeNumberLabel);

        midwifeDetailsGrid.Children.Add(midwifeNameRow);

        var aboutLabel = new Label
        {
            LineBreakMode = LineBreakMode.WordWrap,
            FontSize = 14
        };
        Grid.SetColumn(aboutLabel, 0);
        Grid.SetRow(aboutLabel, 2);
        aboutLabel.SetDynamicResource(Label.TextColorProperty, "LabelColour");
        aboutLabel.SetBinding(Label.TextProperty, "HospitalContacts.About");
        midwifeDetailsGrid.Children.Add(aboutLabel);

        var pictureDivider = new BoxView { WidthRequest = 1 };
        Grid.SetColumn(pictureDivider, 1);
        Grid.SetRow(pictureDivider, 2);
        pictureDivider.SetDynamicResource(BoxView.ColorProperty, "BorderColor");
        pictureDivider.SetBinding(IsVisibleProperty, "HasProfilePicture");
        midwifeDetailsGrid.Children.Add(pictureDivider);

        var profilePicture = new Image
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Start,
            Margin = new Thickness(0, 0, 10, 0)
        };
        Grid.SetRow(profilePicture, 2);
        Grid.SetColumn(profilePicture, 2);
        profilePicture.SetBinding(Image.SourceProperty, "ImagePath");
        profilePicture.SetBinding(IsVisibleProperty, "HasProfilePicture");
        midwifeDetailsGrid.Children.Add(profilePicture);

        midwifeStack.Children.Add(midwifeDetailsGrid);
        midwifeOuterStack.Children.Add(midwifeStack);
        midwifeFrame.Content = midwifeOuterStack;
        contentGrid.Children.Add(midwifeFrame);

        // Error and busy state
        var errorLabel = new Label
        {
            Margin = new Thickness(0, 40, 0, 0),
            HorizontalOptions = LayoutOptions.Center,
            Text = AppResources.GetHospitalContactsError
        };
        errorLabel.SetBinding(IsVisibleProperty, "HasError");
        errorLabel.SetDynamicResource(StyleProperty, "WarningLabelStyle");
        AutomationProperties.SetIsInAccessibleTree(errorLabel, true);
        contentGrid.Children.Add(errorLabel);

        var spinner = new ActivityIndicator
        {
            VerticalOptions = LayoutOptions.Start,
            Style = (Style)FindStaticResource("SpinnerStyle")
        };
        spinner.SetBinding(IsVisibleProperty, "Busy");
        spinner.SetBinding(IsEnabledProperty, "Busy");
        spinner.SetBinding(ActivityIndicator.IsRunningProperty, "Busy");
        contentGrid.Children.Add(spinner);

        scrollView.Content = contentGrid;
        rootGrid.Children.Add(scrollView);

        Content = rootGrid;
    }

    /// <summary>
    /// One care location's name and numbers, as CreateCareLocationTemplate lays it out.
    /// </summary>
    private object LoadContactNumberTemplate() => CreateCareLocationTemplate().CreateContent();

    /// <summary>
    /// Checks the page dictionary first, then the application's. It returns null when neither holds
    /// the key.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        Application.Current?.Resources.TryGetValue(key, out value);
        return value;
    }
}
