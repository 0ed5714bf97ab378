using BadgerNotes.Models.Shared;
using BadgerNotes.Resources.Strings;

namespace BadgerNotes.CustomControls;

/// <summary>
/// A view that lists leaflets and allows the user to open them in a web browser.
/// </summary>
public partial class LeafletsView : ContentView
{
	/// <summary>
	/// Initializes a new instance of the <see cref="LeafletsView"/> class.
	/// </summary>
	public LeafletsView()
	{
		this.InitializeComponent();
	}

	/// <summary>
	/// Creates the layout of a single leaflet: its title, image, content and the links to open it in a browser.
	/// </summary>
	private View CreateLeafletItemView()
	{
		// Built in code so the same layout can serve as a template for every leaflet item.
		var layout = new StackLayout
		{
			Margin = new Thickness(0),
			Spacing = 12,
		};

		var titleLabel = new Label
		{
			Style = (Style)this.FindResource("LeafletTitle"),
		};
		titleLabel.SetBinding(Label.TextProperty, nameof(GenericListViewItem.Title));
		AutomationProperties.SetIsInAccessibleTree(titleLabel, true);
		layout.Children.Add(titleLabel);

		var contentGrid = new Grid
		{
			ColumnDefinitions = { new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star) },
		};

		var image = new Image
		{
			Margin = new Thickness(0, 0, 5, 0),
			HorizontalOptions = LayoutOptions.Center,
			MaximumHeightRequest = 120,
			Aspect = Aspect.AspectFit,
			WidthRequest = 100,
		};
		Grid.SetColumn(image, 0);
		image.SetBinding(Image.SourceProperty, nameof(GenericListViewItem.ImagePath));
		// The converter hides the image column when the leaflet has no image path, so the Auto
		// column collapses and the content takes the full width.
		image.SetBinding(
			VisualElement.IsVisibleProperty,
			new Binding(nameof(GenericListViewItem.ImagePath), converter: (IValueConverter)this.FindResource("ImagePathToVisibilityConverter")));
		contentGrid.Children.Add(image);

		var contentLabel = new Label
		{
			Margin = new Thickness(0, 0, 0, 0),
			FontSize = 14,
			MaxLines = 14,
		};
		Grid.SetColumn(contentLabel, 1);
		contentLabel.SetBinding(Label.TextProperty, nameof(GenericListViewItem.Content));
		contentLabel.SetDynamicResource(Label.TextColorProperty, "LabelColour");
		contentGrid.Children.Add(contentLabel);

		layout.Children.Add(contentGrid);

		// Shown only when the leaflet is not localized: a single link opening the leaflet by its
		// own id, labelled with its language name.
		layout.Children.Add(this.CreateOpenInBrowserLink(
			new Binding(nameof(GenericListViewItem.IsLocalized), converter: (IValueConverter)this.FindResource("InverseBoolConverter")),
			nameof(GenericListViewItem.IdString),
			nameof(GenericListViewItem.LanguageName)));

		// When the leaflet is localized, two links appear instead: this one opens the localized
		// leaflet, the next opens the default-language one.
		layout.Children.Add(this.CreateOpenInBrowserLink(
			new Binding(nameof(GenericListViewItem.IsLocalized)),
			nameof(GenericListViewItem.IdString),
			nameof(GenericListViewItem.LanguageName)));

		// Uses the default-language item id and name, so the user can reach the default-language
		// leaflet even when a localized copy exists.
		layout.Children.Add(this.CreateOpenInBrowserLink(
			new Binding(nameof(GenericListViewItem.IsLocalized)),
			nameof(GenericListViewItem.DefaultLanguageItemIdString),
			nameof(GenericListViewItem.DefaultLanguageName)));

		var separator = new BoxView
		{
			Margin = new Thickness(0, 0, 0, 12),
			HeightRequest = 1,
		};
		// Dynamic resources keep colours in step when the theme changes at runtime, unlike values
		// read once through FindResource.
		separator.SetDynamicResource(BoxView.ColorProperty, "BorderColor");
		layout.Children.Add(separator);

		return layout;
	}

	/// <summary>
	/// Creates a link that opens the leaflet in a browser, showing the name of the language it is in.
	/// </summary>
	/// <param name="visibilityBinding">The binding that decides whether the link is shown.</param>
	/// <param name="commandParameterPath">The path of the leaflet id passed to the open command.</param>
	/// <param name="languageNamePath">The path of the language name shown in the link.</param>
	private Grid CreateOpenInBrowserLink(BindingBase visibilityBinding, string commandParameterPath, string languageNamePath)
	{
		var grid = new Grid
		{
			ColumnDefinitions = { new ColumnDefinition(new GridLength(15)), new ColumnDefinition(GridLength.Star) },
			HorizontalOptions = LayoutOptions.Start,
			Margin = new Thickness(0),
		};
		grid.SetBinding(VisualElement.IsVisibleProperty, visibilityBinding);

		var tapGesture = new TapGestureRecognizer();
		// The command is bound to the root view rather than the item, because each item's binding
		// context is the leaflet and holds no command; the tapped leaflet's id goes in as the
		// parameter.
		tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OpenLeafletCommand", source: this.RootView));
		tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, commandParameterPath);
		grid.GestureRecognizers.Add(tapGesture);

		var icon = new FontImageSource
		{
			Size = 15,
			FontFamily = (string)this.FindResource("FontAwesomeProRegular"),
			Glyph = (string)this.FindResource("ExternalLink"),
		};
		icon.SetDynamicResource(FontImageSource.ColorProperty, "Highlight");

		var iconImage = new Image
		{
			Source = icon,
		};
		Grid.SetColumn(iconImage, 0);
		grid.Children.Add(iconImage);

		var linkLabel = new Label
		{
			FontSize = 16,
			Margin = new Thickness(5, 0),
			AutomationId = "OpenInBrowserLink",
		};
		Grid.SetColumn(linkLabel, 1);
		linkLabel.SetDynamicResource(Label.TextColorProperty, "Highlight");
		AutomationProperties.SetIsInAccessibleTree(linkLabel, true);

		// Only the language name is bound; the surrounding text and brackets are fixed, so a link
		// reads as the link text followed by the language in brackets.
		var languageSpan = new Span();
		languageSpan.SetBinding(Span.TextProperty, languageNamePath);

		linkLabel.FormattedText = new FormattedString
		{
			Spans =
			{
				new Span { Text = AppResources.LeafletOpenInBrowserLinkText },
				new Span { Text = " (" },
				languageSpan,
				new Span { Text = ")" },
			},
		};
		grid.Children.Add(linkLabel);

		return grid;
	}

	/// <summary>
	/// Looks up a resource in this view's resources, falling back to the application's resources.
	/// </summary>
	/// <param name="key">The resource key.</param>
	private object FindResource(string key)
	{
		// A key in this view's own resources takes precedence over the application's. A key found
		// in neither throws from the application dictionary's indexer rather than returning null.
		return this.Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];
	}
}
