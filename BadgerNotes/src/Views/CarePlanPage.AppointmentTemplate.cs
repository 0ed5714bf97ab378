/*
 * Builds the row template for appointment items in the care plan list. Each row is a three-column
 * grid with an icon, a caption stacked above an optional recording-needed badge, a chevron, and a
 * divider underneath. Bindings resolve against the row's item, except the tap command, which is
 * read from the page's own binding context. Colours and styles are set as dynamic resources, so
 * they follow resource changes at runtime.
 */
using Microsoft.Extensions.Logging;
using BadgerNotes.ViewModels;
using BadgerNotes.Models.Timeline;
using BadgerNotes.Services;
using BadgerNotes.Models.CareRecord;
using Syncfusion.Maui.TabView;
using BadgerNotes.Resources.Strings;
using Syncfusion.Maui.Buttons;
using Prism.Navigation;

namespace BadgerNotes.Views;

public partial class CarePlanPage : ContentPage, IDestructible
{
    /// <summary>
    /// The factory delegate runs once for each row it creates, so every control below is built
    /// fresh for each item and not shared between rows.
    /// </summary>
    private DataTemplate LoadDataTemplate()
	{
		return new DataTemplate(() =>
		{
			Grid grid = new Grid
			{
				ColumnDefinitions =
					{
						new ColumnDefinition { Width=40 },
						new ColumnDefinition { Width=new GridLength(1,GridUnitType.Star)},
						new ColumnDefinition { Width=30 }
					},
				RowDefinitions =
					{
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto },
					},
				RowSpacing = 3
			};

			TapGestureRecognizer tapGesture = new TapGestureRecognizer();
			// The row's binding context is the item, so the command has to be reached through
			// RootPage's binding context instead.
			tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewAppointmentCommand", source: RootPage));
			// The "." path passes the whole row item as the command parameter.
			tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
			grid.GestureRecognizers.Add(tapGesture);

			grid.Add(new Image
			{
				HeightRequest = 20,
				WidthRequest = 20,
				Margin = new Thickness(5),
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Start,
				Source = ImageSource.FromFile("iconhealthcentre.png")
			}, 0, 0);

			StackLayout sLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical
			};

			Label captionLabel = new Label
			{
				Style = (Style)Application.Current.Resources["BaseLabelStyle"],
				Margin = DeviceInfo.Platform == DevicePlatform.Android ? new Thickness(0, 4, 0, 0) : DeviceInfo.Platform == DevicePlatform.iOS ? new Thickness(0, 6, 0, 0) : new Thickness(),
				FontSize = 16
			};
			captionLabel.SetDynamicResource(Label.TextColorProperty, "TextGrey");
			captionLabel.SetBinding(Label.TextProperty, nameof(AppointmentDisplayModel.Caption));
			AutomationProperties.SetIsInAccessibleTree(captionLabel, true);
			sLayout.Add(captionLabel);

			Frame frame = new Frame
			{
				Padding = 5,
				WidthRequest = 155,
				CornerRadius = 10,
				VerticalOptions = LayoutOptions.Center,
				HasShadow = false
			};
			frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "TimelineBadge");
			// The badge shows only when the item's Appointment flag is true; the path goes through
			// that nested property.
			frame.SetBinding(VisualElement.IsVisibleProperty, "Appointment.ShowBloodPressureAndUrinalysisRecordingNeeded");

			Label badgeLabel = new Label
			{
				LineBreakMode = LineBreakMode.NoWrap,
				Text = AppResources.RecordingNeededUpperCase,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				FontSize = 11,
				CharacterSpacing = 1.1
			};
			badgeLabel.SetDynamicResource(VisualElement.StyleProperty, "BaseHeaderLabelStyle");
			badgeLabel.SetDynamicResource(Label.TextColorProperty, "HighlightAlt");
			frame.Content = badgeLabel;

			sLayout.Add(frame);
			grid.Add(sLayout, 1, 0);

			FontImageSource chevronSource = new FontImageSource
			{
				Size = 30,
				FontFamily = (string)Application.Current.Resources["FontAwesomeProLight"],
			};
			chevronSource.SetDynamicResource(FontImageSource.ColorProperty, "Highlight");
			chevronSource.SetDynamicResource(FontImageSource.GlyphProperty, "ChevronRight");

			// The chevron is input-transparent, so taps on it fall through to the grid's gesture
			// recognizer and still open the appointment.
			grid.Add(new Image
			{
				HeightRequest = 20,
				WidthRequest = 20,
				Margin = new Thickness(0, 0, 10, 0),
				InputTransparent = true,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Start,
				Source = chevronSource,
			}, 2, 0);

			BoxView divider = new BoxView
			{
				HeightRequest = 1,
				Margin = new Thickness(6, 6, 0, 6)
			};
			divider.SetDynamicResource(VisualElement.BackgroundColorProperty, "DividerGrey");
			// The inverse converter hides the divider when IsLastItem is true and shows it
			// otherwise, so rows are separated but nothing is drawn under the final one.
			divider.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(AppointmentDisplayModel.IsLastItem), converter: (IValueConverter)Application.Current.Resources["InverseBoolConverter"]));
			grid.Add(divider, 0, 2);
			// Spanning all three columns stretches the line beneath the icon, the text and the
			// chevron.
			Grid.SetColumnSpan(divider, 3);

			return grid;
		});
	}
}
