using BadgerNotes.Device;
using BadgerNotes.Services.Core.Interfaces;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using PortalServer;
using Prism.Ioc;

namespace BadgerNotes.Tests.Start;

/// <summary>The app owns the phone, its window and the popup stack while it runs, so these tests run alone.</summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public class PhoneAppCollection : ICollectionFixture<PhoneAppFixture>
{
    public const string Name = "PhoneApp";
}

/// <summary>
/// The host's part for tests: stubs/PortalServer on a free loopback port, and the app started from
/// MauiProgram.CreateMauiApp() on the phone's stand-in as host/BadgerNotes.Host starts it (the Android
/// head's registrations, the window, Prism's start), pointed at the server through AppInstanceService's
/// UKDEVLOCAL entry. A test drives it as the host's user does: the host's commands (RunAsync), or
/// Screen's Tap/Type/Press/Tab/BackAsync, then reads Screen (Top, PageStack, PopupText, Read(path)).
/// </summary>
public sealed class PhoneAppFixture : IAsyncLifetime
{
    public const string Jane = "jane.doe@example.test", JanePassword = "BadgerNotes1!", JanePin = "147258";

    private WebApplication _server = null!;
    private int _phones;

    public State State => _server.Services.GetRequiredService<State>();
    public string BaseUrl { get; private set; } = "";

    /// <summary>The phone's folder (its preferences, secure storage, database).</summary>
    public string Folder { get; private set; } = "";

    public PhoneApp App { get; private set; } = null!;
    public TouchScreen Screen => App.Screen;

    /// <summary>The running app's service, as its container gives it.</summary>
    public T Get<T>() => ContainerLocator.Container.Resolve<T>();

    /// <summary>Reads the server's state under its lock.</summary>
    public T Server<T>(Func<State, T> read)
    {
        lock (State) return read(State);
    }

    /// <summary>Changes the server's state under its lock.</summary>
    public void Server(Action<State> change)
    {
        lock (State) change(State);
    }

    public async Task InitializeAsync()
    {
        _server = PortalServerApp.Build(["--urls", "http://127.0.0.1:0"]);
        await _server.StartAsync();
        BaseUrl = _server.Urls.Single() + "/";
    }

    /// <summary>
    /// Starts the app on a new phone (an empty folder), or on the same phone again (what the last run
    /// left in its folder), as the host does; <paramref name="beforeStart"/> stages the phone first,
    /// <paramref name="pagesChanged"/> hears each page stack the start shows. Returns once the start has settled.
    /// </summary>
    public async Task<PhoneApp> StartAsync(bool samePhone = false, Action? beforeStart = null, Action<string>? pagesChanged = null)
    {
        // The last app (one process runs them all) finishes what it was doing, popups and all.
        if (App != null)
            await App.SettleAsync(TimeSpan.FromSeconds(10));
        if (!samePhone)
        {
            Folder = Path.Combine(Path.GetTempPath(), "badgernotes-phone-tests", $"{Environment.ProcessId}-{++_phones}");
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
        }
        // A new process on the phone: no connection of the last run to its database is kept.
        SQLite.SQLiteAsyncConnection.ResetPool();
        Phone.Install(Folder);
        beforeStart?.Invoke();
        App = await AndroidHead.StartAsync(MauiProgram.CreateMauiApp, pagesChanged,
            () => Get<IAppInstanceService>().Environments["UKDEVLOCAL"] = BaseUrl);
        await WaitForAsync(() => Screen.Top is not ("" or "LaunchPage"));
        return App;
    }

    /// <summary>Runs the host's commands one after the other (README); a command that fails throws.</summary>
    public async Task RunAsync(params string[] lines)
    {
        foreach (var line in lines)
        {
            try
            {
                await App.RunAsync(line);
            }
            catch (InvalidOperationException e)
            {
                throw new InvalidOperationException($"{line}: {e.Message} The screen shows:\n{Screen}", e);
            }
        }
    }

    /// <summary>Waits (10 s at most) until the condition holds, reading the screen again as the app works on.</summary>
    public async Task WaitForAsync(Func<bool> condition, string? what = null)
    {
        for (var end = DateTime.UtcNow.AddSeconds(10); DateTime.UtcNow < end; await Task.Delay(50))
        {
            try
            {
                if (condition())
                    return;
            }
            catch (InvalidOperationException)
            {
            }
        }
        Assert.Fail($"Not shown: {what ?? "the expected screen"}. The screen shows:\n{Screen}");
    }

    /// <summary>Waits until the page or popup is the one on top.</summary>
    public Task ShownAsync(string pageOrPopup) => WaitForAsync(() => Screen.Top == pageOrPopup, pageOrPopup);

    /// <summary>The latest verification code the server sent (its console's stand-in for e-mail and SMS).</summary>
    public string LatestCode(string email = Jane)
    {
        lock (State) return State.ByEmail(email)!.Code!;
    }

    /// <summary>
    /// Signs in on the started app through its pages, as the user does: Welcome, log in, the code the
    /// server sent, then a new PIN; ends on the main tabs.
    /// </summary>
    public async Task SignInAsync(string email = Jane, string password = JanePassword, string pin = JanePin)
    {
        await ShownAsync("WelcomePage");
        await RunAsync("tap LoginCommand", $"type Email {email}", $"type Password {password}", "tap NextCommand");
        await ShownAsync("VerifyNumberPage");
        await RunAsync($"type Code {LatestCode(email)}", "tap NextCommand");
        await ShownAsync("CreatePinPage");
        await RunAsync($"type Pin {pin}", $"type RetypedPin {pin}", "tap NextCommand");
        await WaitForAsync(() => Screen.PageStack.Contains("MainTabsPage"), "the main tabs");
    }

    public async Task DisposeAsync()
    {
        if (App != null)
        {
            await App.SettleAsync(TimeSpan.FromSeconds(10));
            // The app's process ends with the tests: its UI thread (and the idle timer that ticks in it) with it.
            Phone.DispatcherProvider.Dispatcher.EndUiThread();
            if (Application.Current == App.Application)
                Application.Current = null;
        }
        await _server.StopAsync();
        await _server.DisposeAsync();
    }
}
