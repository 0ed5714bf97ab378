// Stand-ins for the phone's keyboard and status bar behind 005's platform helpers (IKeyboardHelper,
// IStatusBarHelper; AndroidKeyboardHelper and AndroidStatusBarHelper on the phone): they keep what the
// app asked of them. And the screen behind the app's window (its handler), which draws nothing.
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
/// would give, and draws nothing.
/// </summary>
public sealed class PhoneWindowHandler(IMauiContext mauiContext) : IElementHandler
{
    public IMauiContext? MauiContext => mauiContext;
    public object? PlatformView => null;
    public IElement? VirtualView { get; private set; }
    public void SetMauiContext(IMauiContext context) { }
    public void SetVirtualView(IElement view) => VirtualView = view;
    public void UpdateValue(string property) { }
    public void Invoke(string command, object? args = null) { }
    public void DisconnectHandler() => VirtualView = null;
}
