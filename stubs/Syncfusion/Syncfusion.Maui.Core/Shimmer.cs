// Stand-in for Syncfusion's shimmer (SfShimmer, ShimmerView, ShimmerType): while IsActive it shows its
// CustomView placeholder in place of its Content. Nothing is animated.
namespace Syncfusion.Maui.Shimmer;

public enum ShimmerType { Video }

public class SfShimmer : ContentView
{
    public static readonly BindableProperty IsActiveProperty =
        BindableProperty.Create(nameof(IsActive), typeof(bool), typeof(SfShimmer), true, propertyChanged: (b, _, _) => ((SfShimmer)b).Update());
    public static readonly BindableProperty CustomViewProperty =
        BindableProperty.Create(nameof(CustomView), typeof(View), typeof(SfShimmer), propertyChanged: (b, _, _) => ((SfShimmer)b).Update());
    /// <summary>
    /// Type is stored but never read, so an active shimmer with no CustomView shows nothing;
    /// Syncfusion draws the built-in shape that Type names, and its enum has more shapes than
    /// Video.
    /// </summary>
    public static readonly BindableProperty TypeProperty =
        BindableProperty.Create(nameof(Type), typeof(ShimmerType), typeof(SfShimmer), ShimmerType.Video);

    readonly ContentView _placeholder = new();
    ContentPresenter? _content;

    public SfShimmer()
    {
        ControlTemplate = new ControlTemplate(() =>
        {
            _content = new ContentPresenter();
            var grid = new Grid { _content, _placeholder };
            Update();
            return grid;
        });
    }

    public bool IsActive { get => (bool)GetValue(IsActiveProperty); set => SetValue(IsActiveProperty, value); }
    public View? CustomView { get => (View?)GetValue(CustomViewProperty); set => SetValue(CustomViewProperty, value); }
    public ShimmerType Type { get => (ShimmerType)GetValue(TypeProperty); set => SetValue(TypeProperty, value); }

    void Update()
    {
        _placeholder.Content = IsActive ? CustomView : null;
        if (_content != null) _content.IsVisible = !IsActive;
    }
}

/// <summary>A placeholder shape inside a shimmer's CustomView.</summary>
public class ShimmerView : BoxView
{
}
