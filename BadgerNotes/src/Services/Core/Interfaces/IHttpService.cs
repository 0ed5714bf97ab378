/*
 * Declares the HTTP client wrapper: Initialise with a base URL, optional cookie setup, session
 * refresh and login, then typed Get and Post calls that return Result<T>. Get and Post take an
 * isRetry flag that defaults to false, so a repeated call can mark itself as such.
 */
using BadgerNotes.Models.Auth;
using BadgerNotes.Models.Http;

namespace BadgerNotes.Services.Core.Interfaces;

public interface IHttpService
{
    bool IsTracingEnabled { get; set; }

    string BaseUrl { get; set; }

    Task Initialise(string baseUrl);

    Task SetClientWithCookie(string cookie);

    Task<RefreshSessionResult> RefreshSessionAsync(CancellationToken cancellation);

    Task<Result<T>> Get<T>(string path, CancellationToken cancellationToken, bool isRetry = false);

    Task<Result<T>> Post<T>(string path, object data, CancellationToken cancellationToken, bool isRetry = false);

    Task<Result<FileDownloadResponse>> DownloadFile(string path, CancellationToken cancellationToken);

    Task<Result<string>> DownloadVideoStreamToFileAsync(string url, string localFilePath, CancellationToken cancellationToken);

    Task<bool> LoginUserAsync(string email, string password, CancellationToken cancellationToken, bool refresh = false);

    /// <summary>
    /// retry defaults to true here, unlike isRetry on Get and Post, which defaults to false.
    /// </summary>
    Task<Stream> DownloadExternalFile(string url, CancellationToken cancellationToken, bool retry = true);

    /// <summary>
    /// Used in snapshot tests to ensure previous cookies are not stored between tests
    /// </summary>
    Task ClearCurrentCookiesAsync();
}
