// Stand-in for the phone running a MAUI app (what Android's application and activity do for it): the
// app built from its MauiProgram, its window made as the activity makes it (Prism's CreateWindow then
// navigates in it), stopped and resumed as the phone does (the window's lifecycle, and the "OnStop"
// lifecycle event an app joins its own stop handling to), the network switched, push messages
// delivered, and the touch screen over the window. It tells when the app's work has settled.
using System.Diagnostics;
using System.Reflection;
using Microsoft.Maui.LifecycleEvents;
using Microsoft.Maui.Networking;
using Mopups.Services;

namespace BadgerNotes.Device;

public sealed class PhoneApp
{
    static int _requests;
    static readonly ActivityListener Requests = new()
    {
        ShouldListenTo = source => source.Name == "System.Net.Http",
        Sample = (ref ActivityCreationOptions<ActivityContext> _) => ActivitySamplingResult.PropagationData,
        ActivityStarted = _ => Interlocked.Increment(ref _requests),
        ActivityStopped = _ => Interlocked.Decrement(ref _requests),
    };

    static PhoneApp() => ActivitySource.AddActivityListener(Requests);

    PhoneApp(MauiApp mauiApp, Application application, Window window)
    {
        MauiApp = mauiApp;
        Application = application;
        Window = window;
        Screen = new TouchScreen(window);
        // A new window page is heard at once (the start's first page may not stay long).
        window.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(Window.Page))
                ReportPages();
        };
    }

    static PhoneUiThread UiThread => Phone.DispatcherProvider.Dispatcher.UiThread;

    public MauiApp MauiApp { get; }
    public Application Application { get; }
    public Window Window { get; }
    public TouchScreen Screen { get; }

    /// <summary>
    /// Starts the app on the installed phone (Phone.Install first): builds it, makes its window, which
    /// starts its navigation, runs the activity's own start (<paramref name="onCreate"/>) and lets the
    /// start settle. An app started before in this process is gone, popups and all.
    /// </summary>
    public static async Task<PhoneApp> StartAsync(Func<MauiApp> createMauiApp, Action<PhoneApp>? onCreate = null)
    {
        await MopupService.Instance.PopAllAsync(false);
        Phone.DispatcherProvider.Dispatcher.EndUiThread();
        PhoneApp app = null!;
        UiThread.Send(_ =>
        {
            var mauiApp = createMauiApp();
            var application = (Application)mauiApp.Services.GetRequiredService<IApplication>();
            LoadAssemblies(application.GetType().Assembly);
            Application.Current = application;
            var context = new MauiContext(mauiApp.Services);
            var window = (Window)((IApplication)application).CreateWindow(new ActivationState(context));
            window.Handler = new PhoneWindowHandler(context);
            ((IWindow)window).Created();
            ((IWindow)window).Activated();
            app = new PhoneApp(mauiApp, application, window);
            onCreate?.Invoke(app);
        }, null);
        app.ReportPages();
        await app.SettleAsync();
        return app;
    }

    /// <summary>Raised while the app settles, with the page stack, each time it changes.</summary>
    public event Action<string>? PagesChanged;

    /// <summary>
    /// Runs one of the host's commands (tap, type, press, tab, back, sleep, resume, offline, online,
    /// push, wait; README) and lets the app settle. Returns what the phone itself did, if anything.
    /// </summary>
    public async Task<string?> RunAsync(string line)
    {
        var (verb, rest) = Split(line.Trim());
        string? note = null;
        switch (verb)
        {
            case "tap":
                var (command, argument) = Split(rest);
                UiThread.Send(_ => Screen.Tap(command, argument.Length > 0 ? argument : null), null);
                break;
            case "type":
                var (property, text) = Split(rest);
                UiThread.Send(_ => Screen.Type(property, text), null);
                break;
            case "press":
                UiThread.Send(_ => Screen.Press(rest), null);
                break;
            case "tab":
                UiThread.Send(_ => Screen.Tab(rest), null);
                break;
            case "back":
                var went = true;
                await UiThread.InvokeAsync(async () => went = await Screen.BackAsync());
                if (!went)
                    note = "nothing to go back to: the phone leaves the app";
                break;
            case "sleep":
                Sleep();
                break;
            case "resume":
                Resume();
                break;
            case "offline" or "online":
                SetOnline(verb == "online");
                break;
            case "push":
                var shown = Phone.Messaging.Shown.Count;
                await UiThread.InvokeAsync(() => Phone.Messaging.DeliverAsync(rest));
                note = Phone.Messaging.Shown.Count > shown ? "notification: " + Phone.Messaging.Shown.Last() : "no notification shown";
                break;
            case "wait":
                await Task.Delay(TimeSpan.FromSeconds(double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)));
                break;
            default:
                throw new ArgumentException($"Unknown command '{verb}'.");
        }
        await SettleAsync();
        return note;
    }

    static (string Head, string Tail) Split(string text)
    {
        var space = text.IndexOf(' ');
        return space < 0 ? (text, "") : (text[..space], text[(space + 1)..].Trim());
    }

    // The app's assemblies are all loaded before its pages are, as an installed app's are: MAUI's XAML
    // reader looks its types up in the assemblies loaded, and looks again (from scratch) whenever one
    // is missing, which pages read on other threads here (there is no one UI thread) must not meet.
    static void LoadAssemblies(Assembly assembly)
    {
        var loaded = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.FullName).ToHashSet();
        var next = new Queue<Assembly>([assembly]);
        while (next.TryDequeue(out var current))
            foreach (var name in current.GetReferencedAssemblies().Where(n => loaded.Add(n.FullName)))
                next.Enqueue(Assembly.Load(name));
    }

    /// <summary>The user leaves the app (home button): the activity pauses and stops.</summary>
    public void Sleep() => UiThread.Send(_ =>
    {
        ((IWindow)Window).Deactivated();
        MauiApp.Services.GetService<ILifecycleEventService>()?.InvokeEvents<Action>("OnStop", stop => stop());
        ((IWindow)Window).Stopped();
    }, null);

    /// <summary>The user comes back to the app: the activity restarts and resumes.</summary>
    public void Resume() => UiThread.Send(_ =>
    {
        ((IWindow)Window).Resumed();
        ((IWindow)Window).Activated();
    }, null);

    /// <summary>Switches the phone's network off or on (ConnectivityChanged is raised).</summary>
    public void SetOnline(bool online) =>
        UiThread.Send(_ => Phone.Connectivity.NetworkAccess = online ? NetworkAccess.Internet : NetworkAccess.None, null);

    /// <summary>
    /// Waits until the app's work has settled: no web request open, no view model busy and the screen
    /// unchanged for a moment, or at most <paramref name="most"/> (5 s by default).
    /// </summary>
    public async Task SettleAsync(TimeSpan? most = null)
    {
        var end = DateTime.UtcNow + (most ?? TimeSpan.FromSeconds(5));
        var stableSince = DateTime.UtcNow;
        string? last = null;
        while (DateTime.UtcNow < end)
        {
            await Task.Delay(50);
            if (UiThread.Crash is { } crash)
                throw new InvalidOperationException("The app crashed.", crash);
            var now = Snapshot();
            ReportPages();
            if (now != last || Volatile.Read(ref _requests) > 0 || !UiThread.IsIdle || now.Contains("Busy = True"))
                (last, stableSince) = (now, DateTime.UtcNow);
            else if (DateTime.UtcNow - stableSince > TimeSpan.FromMilliseconds(400))
                return;
        }
    }

    string? _pages;

    void ReportPages()
    {
        lock (Screen)
            if (Safe(() => Screen.PageStack) is { } pages && pages != _pages)
                PagesChanged?.Invoke(_pages = pages);
    }

    string Snapshot() => Safe(Screen.ToString) ?? "";

    // The screen may change while it is read (the app works on other threads): read again.
    static string? Safe(Func<string> read)
    {
        for (var i = 0; ; i++)
        {
            try { return read(); }
            catch (Exception) when (i < 3) { }
            catch (Exception) { return null; }
        }
    }
}
