/*
 * Builds the card for a birth entry in code: a shadowed frame holding a thin separator above a
 * padded stack with a header label and a formatted message label, both bound to the item's binding
 * context. Fixed styles, colors and the converter are read once per card through FindResource.
 * FindResource checks the page's resources before the application's and throws if neither has the
 * key.
 */
using System.Collections.Generic;
using Priderel.Shared.Mobile.Framework.CustomControls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace BadgerNotes.Views
{
	public partial class NutshellPage : ContentPage
	{
		private sealed partial class BirthCardTemplate
		{
			internal NutshellPage root;

			// The template's resources are looked up from the page first, as its StaticResources would be.
			private object[] parentValues => [root];

			internal object LoadDataTemplate()
			{
				var frame = new FrameWithShadow();
				// Each card gets its own name scope, separate from the page's.
				Microsoft.Maui.Controls.Internals.NameScope.SetNameScope(frame, new Microsoft.Maui.Controls.Internals.NameScope());
				frame.Padding = new Thickness(0);
				frame.Margin = new Thickness(0, 0, 0, 20);
				// Unlike the FindResource lookups below, this is a dynamic resource, so the
				// background follows later changes to HighlightAlt.
				frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "HighlightAlt");
				frame.CornerRadius = 0f;
				frame.HasShadow = true;

				var outerLayout = new StackLayout
				{
					Padding = new Thickness(0),
					Spacing = 0
				};

				var separator = new BoxView();
				separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "EFormSeparatorColor");
				separator.HeightRequest = 0.4;
				outerLayout.Children.Add(separator);

				var contentLayout = new StackLayout
				{
					Spacing = 12,
					Padding = new Thickness(12)
				};

				var headerLabel = new Label();
				// A missing key throws KeyNotFoundException, and a value of another type fails the
				// cast, so the card is not built.
				headerLabel.Style = (Style)FindResource("SectionHeaderLabel");
				headerLabel.TextColor = (Microsoft.Maui.Graphics.Color)FindResource("Highlight");
				headerLabel.SetBinding(Label.TextProperty, new Binding("BirthMessageHeader"));
				AutomationProperties.SetIsInAccessibleTree(headerLabel, true);
				headerLabel.SetBinding(Element.AutomationIdProperty, new Binding("BirthMessageHeader"));
				contentLayout.Children.Add(headerLabel);

				var messageLabel = new Label();
				messageLabel.Style = (Style)FindResource("BaseLabelStyle");
				messageLabel.SetBinding(Label.FormattedTextProperty, new Binding("BirthMessage")
				{
					Converter = (IValueConverter)FindResource("HtmlHyperLinkLabelConverter")
				});
				messageLabel.LineHeight = 1.2;
				AutomationProperties.SetIsInAccessibleTree(messageLabel, true);
				// The message's automation id comes from BirthDateUtc, not from the message text.
				messageLabel.SetBinding(Element.AutomationIdProperty, new Binding("BirthDateUtc"));
				contentLayout.Children.Add(messageLabel);

				outerLayout.Children.Add(contentLayout);
				frame.Content = outerLayout;
				return frame;
			}

			private object FindResource(string key)
			{
				if (parentValues != null)
				{
					foreach (var parent in parentValues)
					{
						// A null root fails the VisualElement test, so the search moves on to
						// application resources.
						if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
						{
							return value;
						}
					}
				}

				if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
				{
					return applicationValue;
				}

				throw new KeyNotFoundException($"StaticResource not found for key {key}");
			}
		}
	}
}
