// Stand-in for the phone's app folders (Essentials IFileSystem): AppData and Cache under the per-run
// folder; the app package is the folder the app's assemblies run from.
using Microsoft.Maui.Storage;

namespace BadgerNotes.Device;

public sealed class PhoneFileSystem : IFileSystem
{
    public PhoneFileSystem(string root)
    {
        AppDataDirectory = Directory.CreateDirectory(Path.Combine(root, "AppData")).FullName;
        CacheDirectory = Directory.CreateDirectory(Path.Combine(root, "Cache")).FullName;
    }

    public string AppDataDirectory { get; }
    public string CacheDirectory { get; }

    public Task<Stream> OpenAppPackageFileAsync(string filename) =>
        Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

    public Task<bool> AppPackageFileExistsAsync(string filename) =>
        Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
}
