// Stand-in for the Xamarin.Forms-era Syncfusion.Buttons.XForms (namespace Syncfusion.XForms.Buttons), written
// as MAUI controls for the ported 005 XAML: SfButton (a MAUI Button) and SfSwitch (a MAUI Switch whose IsOn
// follows IsToggled, raising StateChanged and going to the "On"/"Off" visual states that set SwitchSettings).
namespace Syncfusion.XForms.Buttons;

public class SfButton : Button
{
}

public enum VisualType { Material }

public class OnState { }
public class OffState { }

/// <summary>Track and thumb colours of a switch state; the type argument says which state.</summary>
public class MaterialSwitchSettings<TState> : BindableObject
{
    public static readonly BindableProperty TrackColorProperty =
        BindableProperty.Create(nameof(TrackColor), typeof(Color), typeof(MaterialSwitchSettings<TState>));
    public static readonly BindableProperty ThumbColorProperty =
        BindableProperty.Create(nameof(ThumbColor), typeof(Color), typeof(MaterialSwitchSettings<TState>));

    public Color? TrackColor { get => (Color?)GetValue(TrackColorProperty); set => SetValue(TrackColorProperty, value); }
    public Color? ThumbColor { get => (Color?)GetValue(ThumbColorProperty); set => SetValue(ThumbColorProperty, value); }
}

public class SwitchStateChangedEventArgs(bool? oldValue, bool? newValue) : EventArgs
{
    public bool? OldValue { get; } = oldValue;
    public bool? NewValue { get; } = newValue;
}

public class SfSwitch : Switch
{
    public static readonly BindableProperty IsOnProperty =
        BindableProperty.Create(nameof(IsOn), typeof(bool?), typeof(SfSwitch), false, BindingMode.TwoWay,
            propertyChanged: (b, oldValue, newValue) => ((SfSwitch)b).OnIsOnChanged((bool?)oldValue, (bool?)newValue));
    public static readonly BindableProperty VisualTypeProperty =
        BindableProperty.Create(nameof(VisualType), typeof(VisualType), typeof(SfSwitch), VisualType.Material);
    public static readonly BindableProperty SwitchSettingsProperty =
        BindableProperty.Create(nameof(SwitchSettings), typeof(object), typeof(SfSwitch),
            propertyChanged: (b, _, value) => ((SfSwitch)b).ApplySettings(value));

    public SfSwitch() => Toggled += (_, e) => IsOn = e.Value;

    public bool? IsOn { get => (bool?)GetValue(IsOnProperty); set => SetValue(IsOnProperty, value); }
    public VisualType VisualType { get => (VisualType)GetValue(VisualTypeProperty); set => SetValue(VisualTypeProperty, value); }

    /// <summary>The colours of the current state (a MaterialSwitchSettings&lt;OnState&gt; or &lt;OffState&gt;).</summary>
    public object? SwitchSettings { get => GetValue(SwitchSettingsProperty); set => SetValue(SwitchSettingsProperty, value); }

    public event EventHandler<SwitchStateChangedEventArgs>? StateChanged;

    void OnIsOnChanged(bool? oldValue, bool? newValue)
    {
        IsToggled = newValue == true;
        StateChanged?.Invoke(this, new SwitchStateChangedEventArgs(oldValue, newValue));
    }

    void ApplySettings(object? settings)
    {
        (OnColor, ThumbColor) = settings switch
        {
            MaterialSwitchSettings<OnState> on => (on.TrackColor, on.ThumbColor),
            MaterialSwitchSettings<OffState> off => (off.TrackColor, off.ThumbColor),
            _ => (OnColor, ThumbColor)
        };
    }
}
