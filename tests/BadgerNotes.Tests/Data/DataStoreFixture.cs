using BadgerNotes.Data.Services;
using BadgerNotes.Device;
using Microsoft.Maui.Storage;
using Priderel.Shared.Mobile.Framework.Logging;
using Prism;

namespace BadgerNotes.Tests.Data;

/// <summary>
/// One phone (stubs/Device) in a temp folder, and 003's database opened and initialised on it,
/// as the app's start does.
/// </summary>
public sealed class DataStoreFixture : IAsyncLifetime
{
    /// <summary>Keeps what the data layer reports to analytics.</summary>
    public sealed class RecordingLogger : IAnalyticsLogger
    {
        public List<string> Events { get; } = new();
        public List<Exception> Exceptions { get; } = new();
        public void LogEvent(string eventName, IDictionary<string, string> parameters) => Events.Add(eventName);
        public void LogException(Exception exception) => Exceptions.Add(exception);
        public void LogException(Exception exception, IDictionary<string, string> parameters) => Exceptions.Add(exception);
    }

    public string Folder { get; } = Directory.CreateTempSubdirectory("badgernotes-data-").FullName;
    public RecordingLogger Logger { get; } = new();
    public string AppDataDirectory { get; private set; } = "";
    public ISecureStorage SecureStorage { get; private set; } = null!;
    public DatabaseContextService Db { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        Phone.Install(Folder);
        (AppDataDirectory, SecureStorage) = (Phone.FileSystem.AppDataDirectory, Phone.SecureStorage);
        // DatabaseContextService finds the logger through Prism's ContainerLocator, as in the app.
        MauiApp.CreateBuilder().UsePrism(prism => prism.RegisterTypes(r => r.RegisterInstance<IAnalyticsLogger>(Logger)));
        Db = new DatabaseContextService(Logger);
        Assert.True(await Db.OpenConnection());
        await Db.InitialiseDatabase();
    }

    public async Task DisposeAsync()
    {
        await Db.CloseConnection();
        Directory.Delete(Folder, true);
    }
}
