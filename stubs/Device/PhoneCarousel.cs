// Stand-in for the phone's carousel (the platform view behind MAUI's CarouselView, which plain net10.0
// lacks: a CarouselView without a handler ignores ScrollTo). It joins every CarouselView as the view
// joins a page, as PhoneWebView joins a WebView, as the carousel's handler, and when the app asks the
// carousel to scroll to an item (ScrollTo), does what the platform does: sets the carousel's Position
// to it and raises its Scrolled event. Nothing is drawn.
using Microsoft.Maui.Controls.Xaml.Diagnostics;

namespace BadgerNotes.Device;

sealed class PhoneCarousel : IViewHandler
{
    static bool _installed;
    CarouselView? _carousel;

    /// <summary>Joins the CarouselViews made from now on (once for every phone: a carousel keeps no state of the phone's).</summary>
    internal static void Install()
    {
        if (_installed)
            return;
        _installed = true;
        // MAUI reports the visual tree's changes only with its diagnostics switched on.
        AppContext.SetSwitch("Microsoft.Maui.RuntimeFeature.EnableDiagnostics", true);
        VisualDiagnostics.VisualTreeChanged += (_, e) =>
        {
            if (e.ChangeType == VisualTreeChangeType.Add && e.Child is CarouselView { Handler: null } carousel)
                carousel.Handler = new PhoneCarousel();
        };
    }

    void OnScrollToRequested(object? sender, ScrollToRequestEventArgs e)
    {
        _carousel!.Position = e.Index;
        _carousel.SendScrolled(new ItemsViewScrolledEventArgs { CenterItemIndex = e.Index, FirstVisibleItemIndex = e.Index, LastVisibleItemIndex = e.Index });
    }

    public void SetVirtualView(IElement view)
    {
        _carousel = (CarouselView)view;
        _carousel.ScrollToRequested += OnScrollToRequested;
    }

    public void DisconnectHandler()
    {
        if (_carousel != null)
            _carousel.ScrollToRequested -= OnScrollToRequested;
        _carousel = null;
    }

    public IView? VirtualView => _carousel;
    IElement? IElementHandler.VirtualView => _carousel;
    public object? PlatformView => null;
    public object? ContainerView => null;
    public bool HasContainer { get; set; }
    public IMauiContext? MauiContext => null;
    public void SetMauiContext(IMauiContext mauiContext) { }
    public void UpdateValue(string property) { }
    public void Invoke(string command, object? args = null) { }
    public Size GetDesiredSize(double widthConstraint, double heightConstraint) => Size.Zero;
    public void PlatformArrange(Rect frame) { }
}
