// Stand-in for the Xamarin.Forms-era Syncfusion.Core.XForms SfBorder (namespace Syncfusion.XForms.Border),
// written as a MAUI Border for the ported 005 XAML: BorderColor, BorderWidth and CornerRadius drive the
// Border's Stroke, StrokeThickness and rounded StrokeShape; BorderThickness (per side) is held.
using Microsoft.Maui.Controls.Shapes;

namespace Syncfusion.XForms.Border;

/// <summary>
/// Each change of BorderColor, BorderWidth or CornerRadius is copied one way onto the Border, with
/// CornerRadius building a new RoundRectangle each time; BorderThickness is stored but affects no
/// drawing here.
/// </summary>
public class SfBorder : Microsoft.Maui.Controls.Border
{
    public static readonly BindableProperty BorderColorProperty =
        BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(SfBorder), propertyChanged: (b, _, v) => ((SfBorder)b).Stroke = (Color?)v);
    public static readonly BindableProperty BorderWidthProperty =
        BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(SfBorder), 1d, propertyChanged: (b, _, v) => ((SfBorder)b).StrokeThickness = (double)v);
    public static readonly BindableProperty BorderThicknessProperty =
        BindableProperty.Create(nameof(BorderThickness), typeof(Thickness), typeof(SfBorder), new Thickness(1));
    public static readonly BindableProperty CornerRadiusProperty =
        BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(SfBorder),
            propertyChanged: (b, _, v) => ((SfBorder)b).StrokeShape = new RoundRectangle { CornerRadius = (CornerRadius)v });

    public Color? BorderColor { get => (Color?)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
    public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
    public Thickness BorderThickness { get => (Thickness)GetValue(BorderThicknessProperty); set => SetValue(BorderThicknessProperty, value); }
    public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
}
