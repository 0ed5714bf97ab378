using BadgerNotes.Device;
using Mopups.Interfaces;
using Mopups.Pages;
using Priderel.Shared.Mobile.Framework.Logging;

namespace BadgerNotes.Tests.Framework;

/// <summary>
/// MAUI keeps shared state (the XAML loader's caches among it) that only the phone's one UI thread
/// touches, so these tests run alone, one at a time.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public class MauiCollection
{
    public const string Name = "MAUI";
}

/// <summary>What 005's tests share: a phone, a popup stack of their own and a recording analytics log.</summary>
internal static class FrameworkTestKit
{
    private static readonly object Gate = new();

    /// <summary>MAUI needs a dispatcher and the popups read the language preference: any installed phone will do.</summary>
    public static void EnsurePhone()
    {
        lock (Gate)
            if (Phone.Preferences == null)
                Phone.Install(Path.Combine(Path.GetTempPath(), $"badgernotes-framework-tests-{Environment.ProcessId}"));
    }

    /// <summary>
    /// A popup stack per test, so no test meets the popups another left on Mopups' one. Its
    /// pages sit in a window that is on a screen, which MAUI needs before a page gets Appearing.
    /// </summary>
    public sealed class TestPopups : IPopupNavigation
    {
        private readonly List<PopupPage> _pages = new();
        // MAUI holds a window's parent weakly, so the parent is kept here for the test's life.
        private readonly ContentView _screen = new();
        private readonly Window _window;

        public TestPopups() => _window = new() { Parent = _screen };

        public IReadOnlyList<PopupPage> PopupStack => _pages.ToArray();

        public T Top<T>() where T : PopupPage => Assert.IsType<T>(_pages.Last());

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            _pages.Add(page);
            page.Parent ??= _window;
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true) => RemovePageAsync(_pages.Last(), animate);

        public async Task PopAllAsync(bool animate = true)
        {
            while (_pages.Count > 0)
                await RemovePageAsync(_pages.Last(), animate);
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            _pages.Remove(page);
            page.SendDisappearing();
            return Task.CompletedTask;
        }
    }

    public sealed class RecordingAnalytics : IAnalyticsLogger
    {
        public List<string> Events { get; } = new();
        public List<Exception> Exceptions { get; } = new();
        public void LogEvent(string eventName, IDictionary<string, string> parameters) => Events.Add(eventName);
        public void LogException(Exception exception) => Exceptions.Add(exception);
        public void LogException(Exception exception, IDictionary<string, string> parameters) => Exceptions.Add(exception);
    }
}
