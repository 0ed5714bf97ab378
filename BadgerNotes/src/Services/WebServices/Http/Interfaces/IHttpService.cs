/*
 * Contract for the HTTP layer: base URL and cookie setup, session refresh, verb helpers returning
 * Result, file upload and download, and login. Initialise or BaseUrl come first, since request
 * methods take paths rather than full URLs.
 */
using BadgerNotes.Models.Auth;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace BadgerNotes.Services.WebServices.Http.Interfaces
{
    public interface IHttpService
    {
        bool IsTracingEnabled { get; set; }

        string BaseUrl { get; set; }

        Task Initialise(string baseUrl);

        Task SetClientWithCookie(string cookie);

        Task<RefreshSessionResult> RefreshSessionAsync(CancellationToken cancellation);

        /// <summary>
        /// Get, Post and Put default isRetry to false.
        /// </summary>
        Task<Result<T>> Get<T>(string path, CancellationToken cancellationToken, bool isRetry = false);

        Task<Result> Post(string path, object data, CancellationToken cancellationToken, bool isRetry = false);

        Task<Result<T>> Post<T>(string path, object data, CancellationToken cancellationToken, bool isRetry = false);

        Task<Result> Put(string path, object data, CancellationToken cancellationToken, bool isRetry = false);

        Task<Result<string>> UploadFile(string path, string filePath, string contentType, CancellationToken cancellationToken);

        Task<Result<FileDownloadResponse>> DownloadFile(string path, CancellationToken cancellationToken);

        Task<Result<string>> DownloadVideoStreamToFile(string url, string localFilePath, CancellationToken cancellationToken);

        /// <summary>
        /// Unlike the other verbs, retry has no default here and must always be passed.
        /// </summary>
        Task<Result> Delete(string path, CancellationToken cancellationToken, bool retry);

        Task<bool> LoginUserAsync(string email, string password, CancellationToken cancellationToken, bool refresh = false);

        /// <summary>
        /// Returns a raw Stream rather than a Result, so a failure cannot come back through Success
        /// and Message.
        /// </summary>
        Task<Stream> DownloadExternalFile(string url, CancellationToken cancellationToken, bool retry = true);

        Task ClearCurrentCookiesAsync();
    }
}
