// Stand-ins for the phone's keyboard and status bar behind 005's platform helpers (IKeyboardHelper,
// IStatusBarHelper; AndroidKeyboardHelper and AndroidStatusBarHelper on the phone): they keep what the
// app asked of them.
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
