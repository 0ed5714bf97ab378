// Stand-ins for the other apps the phone hands work to (Essentials IBrowser, ILauncher, IShare) and for
// its permission prompts: each records what it was asked and answers as a willing user would.
using System.Collections.Concurrent;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;

namespace BadgerNotes.Device;

public sealed class PhoneBrowser : IBrowser
{
    public ConcurrentQueue<Uri> Opened { get; } = new();

    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
    {
        Opened.Enqueue(uri);
        return Task.FromResult(true);
    }
}

public sealed class PhoneLauncher : ILauncher
{
    public ConcurrentQueue<string> Opened { get; } = new();

    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
    public Task<bool> OpenAsync(Uri uri) => TryOpenAsync(uri);
    public Task<bool> TryOpenAsync(Uri uri)
    {
        Opened.Enqueue(uri.OriginalString);
        return Task.FromResult(true);
    }

    public Task<bool> OpenAsync(OpenFileRequest request)
    {
        Opened.Enqueue(request.File.FullPath);
        return Task.FromResult(true);
    }
}

public sealed class PhoneShare : IShare
{
    /// <summary>Each share request: the text or URI shared, or the paths of the files shared.</summary>
    public ConcurrentQueue<string> Shared { get; } = new();

    public Task RequestAsync(ShareTextRequest request) => Record(request.Text ?? request.Uri);
    public Task RequestAsync(ShareFileRequest request) => Record(request.File.FullPath);
    public Task RequestAsync(ShareMultipleFilesRequest request) => Record(string.Join(";", request.Files.Select(f => f.FullPath)));

    Task Record(string what)
    {
        Shared.Enqueue(what);
        return Task.CompletedTask;
    }
}

/// <summary>
/// The permission prompts. Essentials' static Permissions has no replaceable implementation on plain net10.0,
/// so this is not installed: code that should reach it calls it in place of Permissions.CheckStatusAsync/RequestAsync.
/// </summary>
public sealed class PhonePermissions
{
    public ConcurrentQueue<string> Requested { get; } = new();

    public Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : Permissions.BasePermission, new() =>
        Task.FromResult(Requested.Contains(typeof(TPermission).Name) ? PermissionStatus.Granted : PermissionStatus.Unknown);

    public Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : Permissions.BasePermission, new()
    {
        Requested.Enqueue(typeof(TPermission).Name);
        return Task.FromResult(PermissionStatus.Granted);
    }
}
