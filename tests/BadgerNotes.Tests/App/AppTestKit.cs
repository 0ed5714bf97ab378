using System.Buffers.Binary;
using BadgerNotes.Data.Repositories;
using BadgerNotes.Device;
using BadgerNotes.Models.Auth;
using BadgerNotes.Models.Http;
using BadgerNotes.Services.Core;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Tests.Data;
using Microsoft.Maui.Networking;
using Priderel.Shared.Mobile.Framework.Logging;
using Prism.Events;
using Prism.Ioc;

namespace BadgerNotes.Tests.App;

/// <summary>
/// The app's services share the phone, MAUI's Application and the local clock, which these tests
/// install and move, so they run alone, one at a time.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public class AppCollection
{
    public const string Name = "App";
}

/// <summary>
/// The HTTP boundary: each post is kept and answered by <see cref="Answer"/> from its path; an
/// answer that is not the type asked for (null among them) is a failed call.
/// </summary>
internal sealed class FakeHttp : IHttpService
{
    public List<(string Path, object Data)> Posts { get; } = new();
    public Func<string, object?> Answer { get; set; } = _ => null;
    public bool IsTracingEnabled { get; set; }
    public string BaseUrl { get; set; } = "";

    public Task Initialise(string baseUrl)
    {
        BaseUrl = baseUrl;
        return Task.CompletedTask;
    }

    public Task<Result<T>> Post<T>(string path, object data, CancellationToken cancellationToken, bool isRetry = false)
    {
        lock (Posts)
            Posts.Add((path, data));
        return Task.FromResult(Answer(path) is T value ? Result<T>.WasSuccess(value) : Result<T>.WasFailure("no answer"));
    }

    public Task ClearCurrentCookiesAsync() => Task.CompletedTask;

    // Not reached by these tests; the server-backed tests use the real HttpService.
    public Task SetClientWithCookie(string cookie) => throw new NotSupportedException();
    public Task<RefreshSessionResult> RefreshSessionAsync(CancellationToken cancellation) => throw new NotSupportedException();
    public Task<Result<T>> Get<T>(string path, CancellationToken cancellationToken, bool isRetry = false) => throw new NotSupportedException();
    public Task<Result<FileDownloadResponse>> DownloadFile(string path, CancellationToken cancellationToken) => throw new NotSupportedException();
    public Task<Result<string>> DownloadVideoStreamToFileAsync(string url, string localFilePath, CancellationToken cancellationToken) => throw new NotSupportedException();
    public Task<bool> LoginUserAsync(string email, string password, CancellationToken cancellationToken, bool refresh = false) => throw new NotSupportedException();
    public Task<Stream> DownloadExternalFile(string url, CancellationToken cancellationToken, bool retry = true) => throw new NotSupportedException();
}

/// <summary>
/// The app's core services as MauiProgram wires them, on the fixture's phone and database, online,
/// with the HTTP boundary faked; and the app's Application with the theme colours the converters read.
/// </summary>
internal sealed class AppKit
{
    public FakeHttp Http { get; } = new();
    public IEventAggregator Events { get; } = ContainerLocator.Container.Resolve<IEventAggregator>();
    public ConfigurationRepository Config { get; }
    public MobileUserRepository Users { get; }
    public AuthService Auth { get; }
    public AppInstanceService Instance { get; }
    public LogService Log { get; }

    public AppKit(DataStoreFixture store)
    {
        Phone.Connectivity.NetworkAccess = NetworkAccess.Internet;
        // Another fixture may have made the Application already: the colours go into whichever is current.
        Application.Current ??= new Application();
        foreach (var (key, colour) in new[] { ("BuddySecondary", Colors.Purple), ("SevereWarning", Colors.Red), ("Warning", Colors.Orange),
                     ("Info", Colors.Blue), ("Highlight", Colors.Teal), ("LabelColour", Colors.Gray) })
            Application.Current.Resources[key] = colour;
        Config = new ConfigurationRepository(store.Db);
        Users = new MobileUserRepository(store.Db);
        Auth = new AuthService(Users, Http, Events);
        Instance = new AppInstanceService(Config, Http, Auth, Phone.DeviceInfo, new LoggerService(store.Logger), Phone.Preferences);
        Log = new LogService(new OfflineLogRepository(store.Db), Http, Auth, Instance, Phone.Connectivity, Phone.DeviceInfo, Phone.AppInfo, Phone.Battery);
    }
}

/// <summary>
/// DateTime.Now, which the app reads for local time, follows the process's local time zone (TZ):
/// moving the zone moves the clock, by any offset, without waiting.
/// </summary>
internal static class LocalClock
{
    private static readonly string? MachineZone = Environment.GetEnvironmentVariable("TZ");

    public static void Reset() => Set(MachineZone);

    /// <summary>Local time is UTC plus <paramref name="offset"/>: a one-zone TZif file.</summary>
    public static void Set(TimeSpan offset)
    {
        var path = Path.Combine(Path.GetTempPath(), $"badgernotes-tz{(int)offset.TotalSeconds}");
        using (var w = new BinaryWriter(File.Create(path)))
        {
            w.Write("TZif"u8);
            w.Write(new byte[16]);
            foreach (var count in new[] { 0, 0, 0, 0, 1, 4, (int)offset.TotalSeconds })
                w.Write(BinaryPrimitives.ReverseEndianness(count));
            w.Write((byte)0);
            w.Write((byte)0);
            w.Write("TST\0"u8);
        }
        Set(path);
    }

    /// <summary>A zone id or a TZif path.</summary>
    public static void Set(string? zone)
    {
        Environment.SetEnvironmentVariable("TZ", zone);
        TimeZoneInfo.ClearCachedData();
    }
}
