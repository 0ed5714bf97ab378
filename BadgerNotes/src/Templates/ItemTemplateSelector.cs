/*
 * Picks one of two row templates for each leaflet tree item. A LeafletTreeItem whose KnibbletType
 * equals the Heading value gets the bold heading label; everything else gets the leaflet row,
 * including objects that are not a LeafletTreeItem. Each template is created once per selector and
 * reused for every row.
 */
using BadgerNotes.Models.Leaflets;
using BadgerNotes.ViewModels;
using ReferenceLibraryXPlatform;

namespace BadgerNotes.Templates;

/// <summary>
/// The rows of the leaflet tree: a heading shows its title (a tap opens it); a leaflet shows its
/// title and description, and a tap opens the leaflet through the page's OpenLeafletCommand.
/// </summary>
public class ItemTemplateSelector : DataTemplateSelector
{
    private readonly DataTemplate _headingTemplate = new(() =>
    {
        var title = new Label { FontAttributes = FontAttributes.Bold, Padding = new Thickness(0, 12) };
        title.SetDynamicResource(VisualElement.StyleProperty, "BaseHeaderLabelStyle");
        title.SetBinding(Label.TextProperty, nameof(LeafletTreeItem.Title));
        AutomationProperties.SetIsInAccessibleTree(title, true);
        return title;
    });

    private readonly DataTemplate _leafletTemplate = new(() =>
    {
        var title = new Label();
        // Dynamic resources follow the theme dictionary that ThemeManager swaps in, so row colours
        // change without the rows being rebuilt.
        title.SetDynamicResource(Label.TextColorProperty, "Highlight");
        title.SetBinding(Label.TextProperty, nameof(LeafletTreeItem.Title));
        AutomationProperties.SetIsInAccessibleTree(title, true);

        var description = new Label { FontSize = 14 };
        description.SetDynamicResource(Label.TextColorProperty, "LabelColour");
        description.SetBinding(Label.TextProperty, "Detail.Description");

        var row = new VerticalStackLayout { Padding = new Thickness(0, 8), Children = { title, description } };
        var tap = new TapGestureRecognizer();
        // The row's binding context is the item, so the command is found on the nearest ancestor
        // whose binding context is the page's view model.
        tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(LeafletsTreeViewPageViewModel.OpenLeafletCommand),
            source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(LeafletsTreeViewPageViewModel))));
        // The path "." passes the tapped item itself as the command parameter.
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        row.GestureRecognizers.Add(tap);
        return row;
    });

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container) =>
        item is LeafletTreeItem { KnibbletType: (int)KnibbletType.Heading } ? _headingTemplate : _leafletTemplate;
}
