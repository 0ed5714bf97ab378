/*
 * Builds the reports page's view tree in code, with a title bar over a pull-to-refresh scroll area
 * holding a reports card and a care-team link. Label text follows CareRecordType through data
 * triggers.
 */
using System.CodeDom.Compiler;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Resources.Strings;
using Priderel.Shared.Mobile.Framework.CustomControls;
using Priderel.Shared.Mobile.Framework.CustomControls.FlyoutView;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
namespace BadgerNotes.Views;
[global::Microsoft.Maui.Controls.Xaml.XamlFilePathAttribute("Views/ReportsPage.xaml")]
public partial class ReportsPage : global::Microsoft.Maui.Controls.ContentPage
{
	/// <summary>
	/// Static resources are looked up in the page's own dictionary first, then in the
	/// application's.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
	[global::System.Diagnostics.CodeAnalysis.MemberNotNull("RootPage")]
	private void InitializeComponent()
	{
		object FindStaticResource(string key) =>
			Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];

		DataTrigger CareRecordTrigger(CareRecordType type, string text)
		{
			var trigger = new DataTrigger(typeof(Label))
			{
				Binding = new Binding("CareRecordType"),
				Value = type
			};
			trigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = text });
			return trigger;
		}

		RootPage = this;
		this.SetValue(global::Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, (object)true);
		this.SetValue(global::Microsoft.Maui.Controls.NavigationPage.HasNavigationBarProperty, (object)false);
		this.SetDynamicResource(VisualElement.BackgroundColorProperty, "DefaultBackgroundColor");
		this.SetBinding(Page.TitleProperty, new Binding("Title"));

		var rootGrid = new Grid
		{
			RowSpacing = 0d,
			RowDefinitions =
			{
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Star)
			}
		};
		rootGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "ScrollViewBackgroundColor");

		var titleView = new FlyoutTitleView();
		Grid.SetRow(titleView, 0);
		var titleLabel = new Label();
		titleLabel.SetDynamicResource(VisualElement.StyleProperty, "TabLabel");
		titleLabel.Triggers.Add(CareRecordTrigger(CareRecordType.MaternityNotes, AppResources.MaternityRecordPageTitle));
		titleLabel.Triggers.Add(CareRecordTrigger(CareRecordType.BabyDiary, AppResources.BabyReportsPageTitle));
		titleView.SetValue(FlyoutTitleView.ContentProperty, titleLabel);
		rootGrid.Children.Add(titleView);

		var refreshView = new RefreshView();
		Grid.SetRow(refreshView, 1);
		refreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsRefreshing"));
		refreshView.SetBinding(RefreshView.CommandProperty, new Binding("RefreshCommand"));

		var scrollView = new CustomScrollView();
		var contentGrid = new Grid
		{
			RowDefinitions =
			{
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Star)
			}
		};

		var reportsGrid = new Grid
		{
			RowSpacing = 0d,
			RowDefinitions =
			{
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Star)
			}
		};
		Grid.SetRow(reportsGrid, 0);

		var reportsFrame = new FrameWithShadow
		{
			Padding = new Thickness(2d),
			HasShadow = true
		};
		reportsFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "HighlightAlt");

		var reportsStack = new VerticalStackLayout();

		var headerLabel = new Label
		{
			Margin = new Thickness(12d),
			FontAttributes = FontAttributes.Bold,
			Style = (Style)FindStaticResource("BuddyContentHeaderLabelStyle")
		};
		AutomationProperties.SetIsInAccessibleTree(headerLabel, true);
		headerLabel.Triggers.Add(CareRecordTrigger(CareRecordType.MaternityNotes, AppResources.MaternityRecordPageTitle));
		headerLabel.Triggers.Add(CareRecordTrigger(CareRecordType.BabyDiary, AppResources.BabyReportsPageTitle));
		reportsStack.Children.Add(headerLabel);

		var noReportsLabel = new Label
		{
			Margin = new Thickness(20d),
			FontSize = 14d,
			HorizontalOptions = LayoutOptions.Center
		};
		noReportsLabel.SetDynamicResource(Label.TextColorProperty, "LabelColour");
		noReportsLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasNoReports"));
		AutomationProperties.SetIsInAccessibleTree(noReportsLabel, true);
		noReportsLabel.Triggers.Add(CareRecordTrigger(CareRecordType.MaternityNotes, AppResources.NoReportsYet));
		noReportsLabel.Triggers.Add(CareRecordTrigger(CareRecordType.BabyDiary, AppResources.NoReports));
		reportsStack.Children.Add(noReportsLabel);

		var errorLabel = new Label
		{
			Margin = new Thickness(20d),
			HorizontalOptions = LayoutOptions.Center
		};
		errorLabel.SetBinding(Label.TextProperty, new Binding("ErrorText"));
		errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasErrorText"));
		errorLabel.SetDynamicResource(VisualElement.StyleProperty, "ErrorLabel");
		AutomationProperties.SetIsInAccessibleTree(errorLabel, true);
		reportsStack.Children.Add(errorLabel);

		var reportsList = new VerticalStackLayout
		{
			Spacing = 0d,
			Margin = new Thickness(0d, 0d, 0d, 0d)
		};
		reportsList.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("ReportsList"));
		reportsList.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasNoReports", converter: (IValueConverter)FindStaticResource("InverseBoolConverter")));
		BindableLayout.SetItemTemplate(reportsList, new DataTemplate(LoadReportItemTemplate));
		reportsStack.Children.Add(reportsList);

		reportsFrame.Content = reportsStack;
		reportsGrid.Children.Add(reportsFrame);
		contentGrid.Children.Add(reportsGrid);

		var careTeamFrame = new FrameWithShadow
		{
			Margin = new Thickness(0d, 15d),
			VerticalOptions = LayoutOptions.Center,
			Padding = new Thickness(0d)
		};
		Grid.SetRow(careTeamFrame, 1);
		careTeamFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("HideCareTeamOption", converter: (IValueConverter)FindStaticResource("InverseBoolConverter")));
		careTeamFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "HighlightAlt");

		var careTeamStack = new VerticalStackLayout { Spacing = 0d };

		var topSeparator = new BoxView { HeightRequest = 1d };
		topSeparator.SetDynamicResource(VisualElement.BackgroundColorProperty, "EFormSeparatorColor");
		careTeamStack.Children.Add(topSeparator);

		var careTeamTitle = new Label
		{
			Margin = new Thickness(15d, 15d, 15d, 0d),
			Style = (Style)FindStaticResource("BuddyContentHeaderLabelStyle"),
			Text = AppResources.MyCareTeamPageTitle
		};
		AutomationProperties.SetIsInAccessibleTree(careTeamTitle, true);
		careTeamStack.Children.Add(careTeamTitle);

		var careTeamSubtitle = new Label
		{
			Text = AppResources.CareTeamSubtitle,
			Margin = new Thickness(15d, 10d),
			FontSize = 14d,
			HorizontalOptions = LayoutOptions.Start
		};
		careTeamSubtitle.SetDynamicResource(Label.TextColorProperty, "LabelColour");
		AutomationProperties.SetIsInAccessibleTree(careTeamSubtitle, true);
		careTeamStack.Children.Add(careTeamSubtitle);

		var careTeamSeparator = new BoxView
		{
			Margin = new Thickness(10d, 10d, 0d, 0d),
			Style = (Style)FindStaticResource("SeparatorBoxViewStyle")
		};
		careTeamStack.Children.Add(careTeamSeparator);

		var careTeamRow = new Grid
		{
			Margin = new Thickness(20d, 15d, 10d, 13d),
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Auto),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Auto)
			}
		};
		var careTeamTap = new TapGestureRecognizer();
		careTeamTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewCareTeamCommand", source: RootPage));
		careTeamTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
		careTeamRow.GestureRecognizers.Add(careTeamTap);

		var teamIcon = new Image
		{
			HeightRequest = 25d,
			WidthRequest = 25d,
			VerticalOptions = LayoutOptions.Center,
			HorizontalOptions = LayoutOptions.Start
		};
		Grid.SetColumn(teamIcon, 0);
		var teamIconSource = new FontImageSource
		{
			Size = 30d,
			FontFamily = (string)FindStaticResource("FontAwesomeProRegular"),
			Glyph = (string)FindStaticResource("Team")
		};
		teamIconSource.SetDynamicResource(FontImageSource.ColorProperty, "Highlight");
		teamIcon.Source = teamIconSource;
		careTeamRow.Children.Add(teamIcon);

		var viewCareTeamLabel = new Label
		{
			Margin = new Thickness(10d, 0d, 0d, 0d),
			Text = AppResources.ViewMyCareTeam,
			InputTransparent = true,
			Style = (Style)FindStaticResource("BaseHeaderLabelStyle")
		};
		Grid.SetColumn(viewCareTeamLabel, 1);
		AutomationProperties.SetIsInAccessibleTree(viewCareTeamLabel, true);
		careTeamRow.Children.Add(viewCareTeamLabel);

		var chevronIcon = new Image
		{
			HeightRequest = 20d,
			WidthRequest = 20d,
			InputTransparent = true,
			VerticalOptions = LayoutOptions.Center,
			HorizontalOptions = LayoutOptions.Start
		};
		Grid.SetColumn(chevronIcon, 2);
		var chevronIconSource = new FontImageSource
		{
			Size = 30d,
			FontFamily = (string)FindStaticResource("FontAwesomeProRegular")
		};
		chevronIconSource.SetDynamicResource(FontImageSource.ColorProperty, "Highlight");
		chevronIconSource.SetDynamicResource(FontImageSource.GlyphProperty, "ChevronRight");
		chevronIcon.Source = chevronIconSource;
		careTeamRow.Children.Add(chevronIcon);

		careTeamStack.Children.Add(careTeamRow);
		careTeamFrame.Content = careTeamStack;
		contentGrid.Children.Add(careTeamFrame);

		scrollView.Content = contentGrid;
		refreshView.Content = scrollView;
		rootGrid.Children.Add(refreshView);

		var busyIndicator = new ActivityIndicator
		{
			VerticalOptions = LayoutOptions.Center,
			Style = (Style)FindStaticResource("SpinnerStyle")
		};
		Grid.SetRow(busyIndicator, 2);
		busyIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("Busy"));
		busyIndicator.SetBinding(VisualElement.IsEnabledProperty, new Binding("Busy"));
		busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("Busy"));
		rootGrid.Children.Add(busyIndicator);

		Content = rootGrid;
	}
}
