// Stand-ins for the phone's keyboard and status bar behind 005's platform helpers (IKeyboardHelper,
// IStatusBarHelper; AndroidKeyboardHelper and AndroidStatusBarHelper on the phone): they keep what the
// app asked of them. And the screen behind the app's window (its handler), which draws nothing.
using Microsoft.Maui.Animations;
using Priderel.Shared.Mobile.Framework.Helpers;

namespace BadgerNotes.Device;

public sealed class PhoneKeyboard : IKeyboardHelper
{
    int _hidden;

    /// <summary>How many times the app hid the keyboard.</summary>
    public int HiddenCount => _hidden;

    public void HideKeyboard() => Interlocked.Increment(ref _hidden);
}

public sealed class PhoneStatusBar : IStatusBarHelper
{
    public bool IsVisible { get; private set; } = true;

    public void HideStatusBar() => IsVisible = false;

    public void ShowStatusBar() => IsVisible = true;
}

/// <summary>
/// The phone's screen behind the app's window: it hands the window and its pages the app's
/// MauiContext, whose services (the animation manager a page's slide-in needs) a platform window
/// would give, and draws nothing. Its animations tick on the UI thread, as a platform's do.
/// </summary>
public sealed class PhoneWindowHandler(IMauiContext mauiContext) : IElementHandler
{
    public IMauiContext? MauiContext { get; } = new PhoneMauiContext(mauiContext);
    public object? PlatformView => null;
    public IElement? VirtualView { get; private set; }
    public void SetMauiContext(IMauiContext context) { }
    public void SetVirtualView(IElement view) => VirtualView = view;
    public void UpdateValue(string property) { }
    public void Invoke(string command, object? args = null) { }
    public void DisconnectHandler() => VirtualView = null;
}

// The app's MauiContext with the phone's animation manager in its services.
sealed class PhoneMauiContext(IMauiContext app) : IMauiContext, IServiceProvider
{
    readonly AnimationManager _animations = new(new PhoneTicker());

    public IServiceProvider Services => this;
    public IMauiHandlersFactory Handlers => app.Handlers;

    public object? GetService(Type serviceType) =>
        serviceType == typeof(IAnimationManager) ? _animations : app.Services.GetService(serviceType);
}

// The phone's animation ticker: it fires on the UI thread (MAUI's plain Ticker fires on a timer's
// thread, where it races the UI thread that stops it).
sealed class PhoneTicker : Ticker
{
    Timer? _timer;

    public override bool IsRunning => _timer != null;

    public override void Start() =>
        _timer ??= new Timer(_ => Phone.DispatcherProvider.Dispatcher.Dispatch(Tick), null, 0, 1000 / MaxFps);

    public override void Stop() => Interlocked.Exchange(ref _timer, null)?.Dispose();

    void Tick()
    {
        if (_timer != null)
            Fire?.Invoke();
    }
}
