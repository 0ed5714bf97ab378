/*
 * Builds the row template for a hospital care location: a title bound to LocationName, a
 * telephone-number label whose formatted text comes from TelephoneNumbers through a converter, and
 * a thin divider. FindResource supplies the style and converter, searching the page's resources
 * before the application's.
 */
using BadgerNotes.ViewModels;
using Microsoft.Maui.Controls;
using Prism.Ioc;
using BadgerNotes.Resources.Strings;
using Prism.Navigation;
using System.Web;
using Syncfusion.Maui.Buttons;
using Priderel.PatientPortal.ServiceModels.HospitalContacts;
using Microsoft.Maui.Controls.Shapes;

namespace BadgerNotes.Views;

public partial class HospitalContactsPage : ContentPage
{
		private DataTemplate CreateCareLocationTemplate()
		{
				// The factory runs for each item, so every row gets its own controls, bound to
				// that item's binding context.
				return new DataTemplate(() =>
				{
						var layout = new StackLayout
						{
								Margin = new Thickness(0, 0, 0, 0)
						};

						var nameLabel = new Label
						{
								Margin = new Thickness(0, 15, 0, 5),
								Style = FindResource("LeafletTitle") as Style
						};
						nameLabel.SetBinding(Label.TextProperty, new Binding("LocationName"));
						AutomationProperties.SetIsInAccessibleTree(nameLabel, true);
						layout.Children.Add(nameLabel);

						var numbersLabel = new Label
						{
								FontSize = 14,
								Margin = new Thickness(0, 0, 0, 12)
						};
						numbersLabel.SetBinding(Label.FormattedTextProperty, new Binding("TelephoneNumbers", converter: FindResource("HospitalNumbersConverter") as IValueConverter));
						// A dynamic resource lets the colour follow later changes to the
						// LabelColour resource.
						numbersLabel.SetDynamicResource(Label.TextColorProperty, "LabelColour");
						layout.Children.Add(numbersLabel);

						// The negative bottom margin draws the next row 13 units closer, tucking
						// it under the divider.
						var divider = new BoxView
						{
								Margin = new Thickness(0, 0, 0, -13),
								HeightRequest = 1
						};
						divider.SetDynamicResource(BoxView.ColorProperty, "BorderColor");
						layout.Children.Add(divider);

						return layout;
				});
		}

		private object FindResource(string key)
		{
				// Page resources are checked first, so a page-level key overrides an
				// application-level one with the same name.
				if (Resources != null && Resources.TryGetValue(key, out var value))
				{
						return value;
				}

				if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				{
						return value;
				}

				// Callers cast with as, so a missing key leaves the style or converter null.
				return null;
		}
}
