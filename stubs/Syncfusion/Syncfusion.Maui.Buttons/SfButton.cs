// Stand-in for Syncfusion.Maui.Buttons.SfButton: a MAUI Button (Text, Command, Clicked, TextColor... come from
// it, and a click executes the Command) with the two extra properties the app's XAML sets.
namespace Syncfusion.Maui.Buttons;

public class SfButton : Button
{
    public static readonly BindableProperty HorizontalTextAlignmentProperty =
        BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(SfButton), TextAlignment.Center);
    public static readonly BindableProperty IsInAccessibleTreeProperty =
        BindableProperty.Create(nameof(IsInAccessibleTree), typeof(bool?), typeof(SfButton),
            propertyChanged: (b, _, value) => AutomationProperties.SetIsInAccessibleTree(b, (bool?)value));

    public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }

    /// <summary>Shorthand for AutomationProperties.IsInAccessibleTree.</summary>
    public bool? IsInAccessibleTree { get => (bool?)GetValue(IsInAccessibleTreeProperty); set => SetValue(IsInAccessibleTreeProperty, value); }
}
