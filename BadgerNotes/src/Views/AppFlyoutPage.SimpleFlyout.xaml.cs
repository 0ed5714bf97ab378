/*
 * Builds the flyout menu in code: a logo header above a scrolling column whose sections bind to
 * the binding context and show or hide on its loaded and care-record flags. Static resources are
 * looked up locally first, then in the application.
 */
using BadgerNotes.Converters;
using BadgerNotes.Resources.Strings;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using iOSPage = Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page;

namespace BadgerNotes.Views
{
    public partial class AppFlyoutPage : FlyoutPage
    {
        public AppFlyoutPage()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            RootFlyout = this;

            var resources = new ResourceDictionary
            {
                { "AppFlyoutSelectEntityToKindNameConverter", new AppFlyoutSelectEntityToKindNameConverter() }
            };

            FlyoutLayoutBehavior = FlyoutLayoutBehavior.Popover;
            iOSPage.SetUseSafeArea(this, true);
            SetBinding(IsPresentedProperty, new Binding("ShowFlyout", BindingMode.TwoWay));
            SetDynamicResource(BackgroundColorProperty, "Background");

            var rootGrid = new Grid
            {
                RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star) },
                RowSpacing = 0
            };

            // Logo header
            var headerGrid = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star) },
                RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(new GridLength(1)) },
                ColumnSpacing = 0,
                RowSpacing = 0,
                Margin = new Thickness(0, 10, 0, 0)
            };

            headerGrid.Add(new Image
            {
                Aspect = Aspect.AspectFit,
                Source = ImageSource.FromFile("badgerlogosmall.png"),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(20, 0, 20, 10)
            });

            headerGrid.Add(new Image
            {
                Source = ImageSource.FromFile("badgertextlogo.png"),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 5),
                WidthRequest = 150,
                Aspect = Aspect.AspectFit
            }, 1, 0);

            var headerDivider = new BoxView { HeightRequest = 1 };
            headerDivider.SetDynamicResource(BackgroundColorProperty, "DividerGrey");
            headerGrid.Add(headerDivider, 0, 1);
            Grid.SetColumnSpan(headerDivider, 2);

            rootGrid.Add(headerGrid);

            // Scrollable menu content
            var scrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never
            };
            scrollView.SetDynamicResource(BackgroundColorProperty, "DefaultPageBackground");

            var contentGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 0, 10, 10),
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(new GridLength(1)),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(new GridLength(1)),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Star)
                }
            };

            var inverseBoolConverter = (IValueConverter)FindStaticResource(resources, "InverseBoolConverter");

            // Signed-in user
            var userGrid = new Grid();
            var userNameLabel = new Label { Margin = new Thickness(0, 15, 15, 15) };
            userNameLabel.SetBinding(Label.TextProperty, new Binding("MobileUser.DisplayName"));
            userNameLabel.SetDynamicResource(StyleProperty, "BaseHeaderLabelStyle");
            userGrid.Add(userNameLabel);
            contentGrid.Add(userGrid);

            // Loading state
            var loadingLayout = new StackLayout();
            loadingLayout.SetBinding(IsVisibleProperty, new Binding("AllCareRecordDataLoaded", converter: inverseBoolConverter));

            var loadingLabel = new Label
            {
                Text = AppResources.FlyoutLoadingAllCareInformation,
                Margin = new Thickness(0, 20, 0, 0),
                HorizontalOptions = LayoutOptions.Center
            };
            loadingLabel.SetDynamicResource(StyleProperty, "BaseLabelStyle");
            loadingLabel.SetDynamicResource(Label.TextColorProperty, "LabelColour");
            loadingLayout.Add(loadingLabel);

            var loadingIndicator = new ActivityIndicator
            {
                Style = (Style)FindStaticResource(resources, "SpinnerStyle"),
                Margin = new Thickness(0, 20, 0, 0),
                IsRunning = true,
                IsVisible = true
            };
            loadingLayout.Add(loadingIndicator);
            contentGrid.Add(loadingLayout);

            // Primary navigation
            var primaryRoutesLayout = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0, 10, 0, 10)
            };
            primaryRoutesLayout.SetBinding(IsVisibleProperty, new Binding("AllCareRecordDataLoaded"));
            primaryRoutesLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("PrimaryNavigationRoutes", BindingMode.TwoWay));
            BindableLayout.SetItemTemplate(primaryRoutesLayout, new DataTemplate(new PrimaryRouteTemplate { root = this }.LoadDataTemplate));
            contentGrid.Add(primaryRoutesLayout, 0, 1);

            var primaryDivider = new BoxView { HeightRequest = 1 };
            primaryDivider.SetBinding(IsVisibleProperty, new Binding("AllCareRecordDataLoaded"));
            primaryDivider.SetDynamicResource(BoxView.ColorProperty, "BorderColor");
            contentGrid.Add(primaryDivider, 0, 2);

            // Care records
            var careRecordsLayout = new StackLayout { Spacing = 0 };
            careRecordsLayout.SetBinding(IsVisibleProperty, new Binding("AllCareRecordDataLoaded"));

            careRecordsLayout.Add(new Label
            {
                Text = AppResources.FlyoutCareRecordHeaderText,
                Margin = new Thickness(0, 20, 0, 0),
                Style = (Style)FindStaticResource(resources, "BaseHeaderLabelStyle")
            });

            var careRecordListLayout = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0, 10, 0, 0)
            };
            careRecordListLayout.SetBinding(IsVisibleProperty, new Binding("HasCareRecords"));
            careRecordListLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("CareRecords", BindingMode.TwoWay));
            BindableLayout.SetItemTemplate(careRecordListLayout, new DataTemplate(new CareRecordTemplate { root = this }.LoadDataTemplate));
            careRecordsLayout.Add(careRecordListLayout);

            var noCareRecordsLabel = new Label
            {
                Margin = new Thickness(0, 10, 0, 20),
                Text = AppResources.FlyoutNoCareRecords
            };
            noCareRecordsLabel.SetBinding(IsVisibleProperty, new Binding("HasCareRecords", converter: inverseBoolConverter));
            noCareRecordsLabel.SetDynamicResource(StyleProperty, "BaseSubHeaderLabelStyle");
            AutomationProperties.SetIsInAccessibleTree(noCareRecordsLabel, true);
            careRecordsLayout.Add(noCareRecordsLabel);

            // Add care record action
            var addCareRecordGrid = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star) },
                ColumnSpacing = 0,
                Margin = new Thickness(0, 5, 0, 15)
            };
            SemanticProperties.SetDescription(addCareRecordGrid, "Add a care record");
            AutomationProperties.SetIsInAccessibleTree(addCareRecordGrid, true);

            var addCareRecordTap = new TapGestureRecognizer();
            addCareRecordTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("AddCareRecordCommand"));
            addCareRecordGrid.GestureRecognizers.Add(addCareRecordTap);

            var addCareRecordIcon = new FontImageSource
            {
                Size = 18,
                FontFamily = (string)FindStaticResource(resources, "FontAwesomeProRegular")
            };
            addCareRecordIcon.SetDynamicResource(FontImageSource.ColorProperty, "Highlight");
            addCareRecordIcon.SetDynamicResource(FontImageSource.GlyphProperty, "PlusCircle");
            addCareRecordGrid.Add(new Image
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Source = addCareRecordIcon
            });

            var addCareRecordLabel = new Label
            {
                Text = AppResources.CareRecordAdd,
                InputTransparent = true,
                VerticalOptions = LayoutOptions.StartAndExpand,
                FontSize = 18,
                FontAttributes = FontAttributes.None,
                Margin = new Thickness(20, 0, 0, 0),
                VerticalTextAlignment = TextAlignment.Center
            };
            addCareRecordLabel.SetDynamicResource(Label.TextColorProperty, "Highlight");
            addCareRecordLabel.Style = (Style)FindStaticResource(resources, "BaseHeaderLabelStyle");
            addCareRecordGrid.Add(addCareRecordLabel, 1, 0);
            careRecordsLayout.Add(addCareRecordGrid);

            // Manage care records action
            var manageCareRecordsGrid = new Grid();
            SemanticProperties.SetDescription(manageCareRecordsGrid, "Manage care records");
            AutomationProperties.SetIsInAccessibleTree(manageCareRecordsGrid, true);
            manageCareRecordsGrid.SetBinding(IsVisibleProperty, new Binding("NoLinkedCareRecords", converter: inverseBoolConverter));
            manageCareRecordsGrid.ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star));
            manageCareRecordsGrid.ColumnSpacing = 0;
            manageCareRecordsGrid.Margin = new Thickness(0, 5, 0, 15);

            var manageCareRecordsTap = new TapGestureRecognizer();
            manageCareRecordsTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ManageCareRecordsCommand"));
            manageCareRecordsGrid.GestureRecognizers.Add(manageCareRecordsTap);

            var manageCareRecordsIcon = new FontImageSource
            {
                Size = 18,
                FontFamily = (string)FindStaticResource(resources, "FontAwesomeProRegular")
            };
            manageCareRecordsIcon.SetDynamicResource(FontImageSource.ColorProperty, "Highlight");
            manageCareRecordsIcon.SetDynamicResource(FontImageSource.GlyphProperty, "Folder");
            manageCareRecordsGrid.Add(new Image
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Source = manageCareRecordsIcon
            });

            var manageCareRecordsLabel = new Label
            {
                Text = AppResources.ManageCareRecord,
                InputTransparent = true,
                VerticalOptions = LayoutOptions.StartAndExpand,
                FontSize = 18,
                FontAttributes = FontAttributes.None,
                Margin = new Thickness(20, 0, 0, 0),
                VerticalTextAlignment = TextAlignment.Center
            };
            manageCareRecordsLabel.SetDynamicResource(Label.TextColorProperty, "Highlight");
            manageCareRecordsLabel.Style = (Style)FindStaticResource(resources, "BaseHeaderLabelStyle");
            manageCareRecordsGrid.Add(manageCareRecordsLabel, 1, 0);
            careRecordsLayout.Add(manageCareRecordsGrid);

            contentGrid.Add(careRecordsLayout, 0, 3);

            var careRecordsDivider = new BoxView { HeightRequest = 1 };
            careRecordsDivider.SetBinding(IsVisibleProperty, new Binding("AllCareRecordDataLoaded"));
            careRecordsDivider.SetDynamicResource(BoxView.ColorProperty, "BorderColor");
            contentGrid.Add(careRecordsDivider, 0, 4);

            // Options for the selected care record
            var careRecordOptionsSection = new StackLayout { Spacing = 0 };
            careRecordOptionsSection.SetBinding(IsVisibleProperty, new Binding("AllCareRecordDataLoaded"));

            var noActiveCareRecordsLabel = new Label
            {
                Margin = new Thickness(0, 17, 0, 0),
                Text = AppResources.NoActiveCareRecordsFlyoutActionsMessage
            };
            noActiveCareRecordsLabel.SetBinding(IsVisibleProperty, new Binding("HasCareRecords", converter: inverseBoolConverter));
            noActiveCareRecordsLabel.SetDynamicResource(StyleProperty, "BaseSubHeaderLabelStyle");
            careRecordOptionsSection.Add(noActiveCareRecordsLabel);

            var selectedCareRecordLabel = new Label { Margin = new Thickness(0, 17, 0, 17) };
            selectedCareRecordLabel.SetBinding(Label.TextProperty, new Binding("SelectedCareRecord",
                converter: (IValueConverter)FindStaticResource(resources, "AppFlyoutSelectEntityToKindNameConverter")));
            selectedCareRecordLabel.SetBinding(IsVisibleProperty, new Binding("HasCareRecordOptions"));
            selectedCareRecordLabel.SetDynamicResource(StyleProperty, "BaseHeaderLabelStyle");
            selectedCareRecordLabel.SetDynamicResource(Label.TextColorProperty, "LabelColour");
            careRecordOptionsSection.Add(selectedCareRecordLabel);

            var careRecordOptionsLayout = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0, 10, 0, 10)
            };
            careRecordOptionsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("CareRecordOptions"));
            BindableLayout.SetItemTemplate(careRecordOptionsLayout, new DataTemplate(new CareRecordOptionTemplate { root = this }.LoadDataTemplate));
            careRecordOptionsSection.Add(careRecordOptionsLayout);

            contentGrid.Add(careRecordOptionsSection, 0, 5);

            // Secondary navigation and version
            var footerLayout = new StackLayout { VerticalOptions = LayoutOptions.End };
            footerLayout.SetBinding(IsVisibleProperty, new Binding("AllCareRecordDataLoaded"));

            var footerDivider = new BoxView { HeightRequest = 1 };
            footerDivider.SetDynamicResource(BoxView.ColorProperty, "BorderColor");
            footerLayout.Add(footerDivider);

            var secondaryRoutesLayout = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0, 18, 0, 0)
            };
            secondaryRoutesLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("SecondaryNavigationRoutes"));
            BindableLayout.SetItemTemplate(secondaryRoutesLayout, new DataTemplate(new SecondaryRouteTemplate { root = this }.LoadDataTemplate));
            footerLayout.Add(secondaryRoutesLayout);

            var versionLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, 10),
                Style = (Style)FindStaticResource(resources, "BaseLabelStyle"),
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Start
            };
            versionLabel.SetBinding(Label.TextProperty, new Binding("VersionInformation", stringFormat: "Version {0}"));
            footerLayout.Add(versionLabel);

            contentGrid.Add(footerLayout, 0, 6);

            scrollView.Content = contentGrid;
            rootGrid.Add(scrollView, 0, 1);

            var flyoutContentPage = new ContentPage
            {
                Title = "BadgerNotes",
                Resources = resources,
                Content = rootGrid
            };
            iOSPage.SetUseSafeArea(flyoutContentPage, true);

            Flyout = flyoutContentPage;
        }

        private static object FindStaticResource(ResourceDictionary resources, string key)
        {
            // Keys in the page's own dictionary take precedence over application resources. If
            // neither holds the key, or no application exists, the result is null.
            if (resources.TryGetValue(key, out var value))
            {
                return value;
            }

            var application = Application.Current;
            if (application != null && application.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }
    }
}
