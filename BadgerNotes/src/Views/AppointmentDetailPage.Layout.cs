/*
 * Builds the appointment detail page's visual tree in code instead of markup. InitializeComponent
 * sets the page options and fills a two-row grid: the title bar goes in row 0, and row 1 holds the
 * content stack, an error label and a busy spinner on top of each other. Bindings to HasError,
 * Busy, IsAppointmentVisible and IsAddReadingVisible on the binding context decide which row-1
 * pieces show. The helper methods build each piece and read styles and fonts through
 * FindStaticResource. Colors use dynamic resources, so they update when those resources change.
 */
using System.Collections.Generic;
using BadgerNotes.Resources.Strings;
using Priderel.Shared.Mobile.Framework.CustomControls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Buttons;

namespace BadgerNotes.Views
{
    public partial class AppointmentDetailPage : ContentPage
	{
		/// <summary>
		/// RootPage is assigned before any helper runs because CreatePromptTrigger uses it as its
		/// binding source, so the recording frame must be built after that assignment or its
		/// triggers would capture a null source. The attribute lets nullable analysis treat
		/// RootPage as set once this returns.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(RootPage))]
		private void InitializeComponent()
		{
			this.RootPage = this;
			if (StyleId == null)
			{
				StyleId = "RootPage";
			}

			SetValue(Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
			SetDynamicResource(BackgroundColorProperty, "ScrollViewBackgroundColor");
			NavigationPage.SetHasNavigationBar(this, false);

			var rootGrid = new Grid
			{
				RowSpacing = 0,
				ColumnSpacing = 0,
				Padding = new Thickness(0),
				VerticalOptions = LayoutOptions.StartAndExpand,
				RowDefinitions = new RowDefinitionCollection(
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto))
			};

			rootGrid.Children.Add(CreateTitleView());

			var contentStack = new StackLayout();
			Grid.SetRow(contentStack, 1);
			contentStack.SetDynamicResource(BackgroundColorProperty, "ScrollViewBackgroundColor");
			contentStack.Children.Add(CreateAppointmentFrame());
			contentStack.Children.Add(CreateRecordingFrame());
			rootGrid.Children.Add(contentStack);

			var errorLabel = new Label
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				Text = AppResources.AppointmentLoadingError
			};
			Grid.SetRow(errorLabel, 1);
			errorLabel.SetBinding(IsVisibleProperty, "HasError");
			errorLabel.SetDynamicResource(StyleProperty, "WarningLabelStyle");
			AutomationProperties.SetIsInAccessibleTree(errorLabel, true);
			rootGrid.Children.Add(errorLabel);

			var busyStack = new StackLayout
			{
				Padding = new Thickness(12),
				VerticalOptions = LayoutOptions.Start
			};
			Grid.SetRow(busyStack, 1);
			busyStack.SetBinding(IsVisibleProperty, "Busy");
			var spinner = new ActivityIndicator();
			spinner.SetDynamicResource(StyleProperty, "SpinnerStyle");
			spinner.SetBinding(ActivityIndicator.IsRunningProperty, "Busy");
			spinner.SetBinding(IsVisibleProperty, "Busy");
			busyStack.Children.Add(spinner);
			rootGrid.Children.Add(busyStack);

			Content = rootGrid;
		}

		/// <summary>
		/// The returned view sets no row, so it sits in row 0 of the root grid. The back button is
		/// the leading view, and the title and subtitle labels are stacked as the content.
		/// </summary>
		private TitleView CreateTitleView()
		{
			// The casts throw if the resource under that key is not a Style or a string.
			var backButton = new SfButton
			{
				Style = (Style)FindStaticResource("NavigationBarButtonStyle"),
				Text = (string)FindStaticResource("ChevronLeft"),
				AutomationId = "BackButton"
			};
			backButton.SetBinding(SfButton.CommandProperty, "BackCommand");
			AutomationProperties.SetIsInAccessibleTree(backButton, true);

			var titleLabel = new Label
			{
				Style = (Style)FindStaticResource("BaseHeaderLabelStyle"),
				FontSize = 17,
				HorizontalOptions = LayoutOptions.Center
			};
			titleLabel.SetBinding(Label.TextProperty, "Title");
			AutomationProperties.SetIsInAccessibleTree(titleLabel, true);

			var subTitleLabel = new Label
			{
				Style = (Style)FindStaticResource("BaseHeaderLabelStyle"),
				FontSize = 14,
				HorizontalOptions = LayoutOptions.Center
			};
			subTitleLabel.SetBinding(Label.TextProperty, "SubTitle");
			AutomationProperties.SetIsInAccessibleTree(subTitleLabel, true);

			// The leading view and content are set through their bindable properties on a fresh
			// TitleView.
			var titleView = new TitleView();
			titleView.SetValue(TitleView.LeadingViewProperty, backButton);
			titleView.SetValue(TitleView.ContentProperty, new StackLayout { Children = { titleLabel, subTitleLabel } });
			return titleView;
		}

		/// <summary>
		/// The details grid has eight Auto rows. The date/time grid sits in row 0 and spans both
		/// columns, row 1 has no child, and rows 2 to 7 each pair a caption in the 100-unit column
		/// 0 with a bound detail in column 1.
		/// </summary>
		private FrameWithShadow CreateAppointmentFrame()
		{
			var calendarIcon = new FontImageSource
			{
				Size = 30,
				FontFamily = (string)FindStaticResource("FontAwesomeProLight")
			};
			calendarIcon.SetDynamicResource(FontImageSource.ColorProperty, "BuddySecondary");
			calendarIcon.SetDynamicResource(FontImageSource.GlyphProperty, "CalendarCheck");

			var calendarImage = new Image
			{
				HeightRequest = 30,
				WidthRequest = 30,
				Margin = new Thickness(0, 0, 10, 0),
				InputTransparent = true,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Start,
				Source = calendarIcon
			};
			Grid.SetColumn(calendarImage, 0);

			// A 30-unit column holds the 30-unit icon, and the two star columns split the
			// remaining width equally between the date and the time.
			var dateTimeGrid = new Grid
			{
				ColumnDefinitions = new ColumnDefinitionCollection(
					new ColumnDefinition(new GridLength(30)),
					new ColumnDefinition(GridLength.Star),
					new ColumnDefinition(GridLength.Star))
			};
			// The span lets the date/time row cover both the caption and detail columns of the
			// details grid.
			Grid.SetColumnSpan(dateTimeGrid, 2);
			dateTimeGrid.Children.Add(calendarImage);
			// The date gets a right margin of 6 so it stays apart from the time, and both truncate
			// at the tail when space runs short.
			dateTimeGrid.Children.Add(CreateDateTimeLabel(1, new Thickness(0, 3, 6, 3), "Appointment.DateReadable"));
			dateTimeGrid.Children.Add(CreateDateTimeLabel(2, new Thickness(0, 3), "Appointment.TimeReadable"));

			var detailsGrid = new Grid
			{
				RowDefinitions = new RowDefinitionCollection(
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto)),
				ColumnDefinitions = new ColumnDefinitionCollection(
					new ColumnDefinition(new GridLength(100)),
					new ColumnDefinition(GridLength.Star))
			};
			// No row is set here, so the grid lands in row 0.
			detailsGrid.Children.Add(dateTimeGrid);
			detailsGrid.Children.Add(CreateCaptionLabel(2, AppResources.AppointmentStatusLabel));
			detailsGrid.Children.Add(CreateDetailLabel(2, "Appointment.Status"));
			detailsGrid.Children.Add(CreateCaptionLabel(3, AppResources.AppointmentLocationLabel));
			detailsGrid.Children.Add(CreateDetailLabel(3, "Appointment.Location"));
			detailsGrid.Children.Add(CreateCaptionLabel(4, AppResources.AppointmentAddressLabel));
			detailsGrid.Children.Add(CreateDetailLabel(4, "Appointment.Address"));
			detailsGrid.Children.Add(CreateCaptionLabel(5, AppResources.AppointmentReasonLabel));
			detailsGrid.Children.Add(CreateDetailLabel(5, "Appointment.Reason"));
			detailsGrid.Children.Add(CreateCaptionLabel(6, AppResources.AppointmentTypeLabel));
			detailsGrid.Children.Add(CreateDetailLabel(6, "Appointment.TypeOfAppointmentReadable"));
			detailsGrid.Children.Add(CreateCaptionLabel(7, AppResources.AppointmentNotesLabel));
			detailsGrid.Children.Add(CreateDetailLabel(7, "Appointment.NotesForMother"));

			var detailsStack = new StackLayout
			{
				Spacing = 12,
				Padding = new Thickness(12, 12, 1, 12)
			};
			detailsStack.Children.Add(detailsGrid);

			var appointmentFrame = new FrameWithShadow
			{
				Padding = new Thickness(0),
				Margin = new Thickness(0, 0, 0, 20),
				CornerRadius = 0,
				HasShadow = true,
				Content = detailsStack
			};
			appointmentFrame.SetDynamicResource(BackgroundColorProperty, "HighlightAlt");
			appointmentFrame.SetBinding(IsVisibleProperty, "IsAppointmentVisible");
			return appointmentFrame;
		}

		/// <summary>
		/// The tap gesture sits on the whole grid, so a tap on either the icon or the label runs
		/// AddRecordingCommand.
		/// </summary>
		private FrameWithShadow CreateRecordingFrame()
		{
			var recordingGrid = new Grid
			{
				ColumnDefinitions = new ColumnDefinitionCollection(
					new ColumnDefinition(new GridLength(22)),
					new ColumnDefinition(GridLength.Star)),
				Margin = new Thickness(0, 15)
			};
			var tapGesture = new TapGestureRecognizer();
			tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "AddRecordingCommand");
			recordingGrid.GestureRecognizers.Add(tapGesture);

			var recordingIcon = new Image
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Start,
				HeightRequest = 22,
				WidthRequest = 22,
				Source = ImageSource.FromFile("iconbloodtest.png")
			};
			Grid.SetColumn(recordingIcon, 0);
			recordingGrid.Children.Add(recordingIcon);

			var recordingLabel = new Label { FontSize = 18 };
			Grid.SetColumn(recordingLabel, 1);
			recordingLabel.SetBinding(Label.TextProperty, "RecordingLabel");
			// These two triggers color the label by the prompt flag, using Highlight for "True"
			// and BuddyContent for "False". When the bound value matches neither, the label keeps
			// its default text color.
			recordingLabel.Triggers.Add(CreatePromptTrigger("True", "Highlight"));
			recordingLabel.Triggers.Add(CreatePromptTrigger("False", "BuddyContent"));
			recordingGrid.Children.Add(recordingLabel);

			var recordingFrame = new FrameWithShadow
			{
				Padding = new Thickness(0),
				Margin = new Thickness(0, 0, 0, 20),
				CornerRadius = 0,
				HasShadow = true,
				Content = recordingGrid
			};
			recordingFrame.SetBinding(IsVisibleProperty, "IsAddReadingVisible");
			recordingFrame.SetDynamicResource(BackgroundColorProperty, "HighlightAlt");
			return recordingFrame;
		}

		/// <summary>
		/// The binding is rooted at the page and walks through its BindingContext, so the trigger
		/// reads the page's view model whatever the label's own context is. The setter uses a
		/// DynamicResource, so the chosen color follows later changes to that resource key.
		/// </summary>
		private DataTrigger CreatePromptTrigger(string value, string colorKey)
		{
			return new DataTrigger(typeof(Label))
			{
				Binding = new Binding("BindingContext.Appointment.ShowBloodPressureAndUrinalysisRecordingPrompt", source: RootPage),
				Value = value,
				Setters =
				{
					new Setter
					{
						Property = Label.TextColorProperty,
						Value = new Microsoft.Maui.Controls.Internals.DynamicResource(colorKey)
					}
				}
			};
		}

		/// <summary>
		/// Used for the date (column 1) and the time (column 2). The column and margin are the only
		/// differences between the two.
		/// </summary>
		private Label CreateDateTimeLabel(int column, Thickness margin, string path)
		{
			var label = new Label
			{
				Margin = margin,
				Style = (Style)FindStaticResource("BaseLabelStyle"),
				FontAttributes = FontAttributes.Bold,
				FontSize = 16,
				LineBreakMode = LineBreakMode.TailTruncation
			};
			Grid.SetColumn(label, column);
			label.SetBinding(Label.TextProperty, path);
			label.SetDynamicResource(Label.TextColorProperty, "BuddySecondary");
			AutomationProperties.SetIsInAccessibleTree(label, true);
			return label;
		}

		/// <summary>
		/// Caption text is fixed, not bound, and always goes in column 0 of the given row.
		/// </summary>
		private Label CreateCaptionLabel(int row, string text)
		{
			var label = new Label
			{
				Text = text,
				Style = (Style)FindStaticResource("BaseLabelStyle"),
				FontSize = 16
			};
			Grid.SetRow(label, row);
			Grid.SetColumn(label, 0);
			AutomationProperties.SetIsInAccessibleTree(label, true);
			return label;
		}

		/// <summary>
		/// The detail text is bound to a path under the binding context, such as
		/// "Appointment.Status", and always goes in column 1.
		/// </summary>
		private Label CreateDetailLabel(int row, string path)
		{
			var label = new Label
			{
				Style = (Style)FindStaticResource("AppointmentDetailLabelStyle")
			};
			Grid.SetRow(label, row);
			Grid.SetColumn(label, 1);
			label.SetBinding(Label.TextProperty, path);
			AutomationProperties.SetIsInAccessibleTree(label, true);
			return label;
		}

		/// <summary>
		/// Page resources are checked first, so a page-level entry overrides an application entry
		/// with the same key. Because this runs during page construction, a key missing from both
		/// places, for example "BaseLabelStyle", throws and aborts building the page.
		/// </summary>
		private object FindStaticResource(string key)
		{
			if (Resources.TryGetValue(key, out var value))
			{
				return value;
			}

			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
			{
				return value;
			}

			throw new KeyNotFoundException($"StaticResource not found for key {key}");
		}
	}
}
