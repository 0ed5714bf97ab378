/*
 * Holds the app's HTTP clients: _client, which sends the session cookie to the API at BaseUrl, and
 * _externalClient for outside downloads; neither follows redirects on its own. Initialise or
 * LoginUserAsync must set BaseUrl and _client before Get, Post, DownloadFile or the video download
 * run. SetupClientAsync rebuilds _client from the cookie value kept in secure storage under
 * _cookieKey, and LoginUserAsync and SetClientWithCookie refresh that value. Get and Post turn
 * JSON replies into Result values; on a 401 or 302 they call RefreshSessionAsync once and retry,
 * and on the custom force-logout codes they publish ForceMobileAppLogoutMsg. Failures and
 * exceptions go to the event tracker and the logger, with the endpoint shortened by GetEndpoint.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Models.Auth;
using BadgerNotes.Models.Http;
using BadgerNotes.Models.MessageTypes;
using BadgerNotes.Services.Core.Interfaces;
using Priderel.PatientPortal.ServiceModels.IdentityProviders;
using Priderel.Shared.Mobile.Framework.EventTracker;
using Priderel.Shared.Mobile.Framework.EventTracker.Enums;
using Priderel.Shared.Mobile.Framework.Helpers;
using Priderel.Shared.Mobile.Framework.Logging;
using HtmlAgilityPack;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Prism.Events;

namespace BadgerNotes.Services.Core;

public class HttpService : IHttpService
{
    private readonly IDeviceInfo _deviceInfo;
    private readonly ISecureStorage _secureStorage;
    private readonly IEventTrackerService _eventTrackerService;
    private readonly IEventAggregator _eventAggregator;
    private readonly Data.Repositories.Interfaces.IMobileUserRepository _mobileUserRepository;
    private readonly IConfigurationRepository _configurationRepository;
    private readonly IConnectivity _connectivity;
    private readonly IHttpHelper _httpHelper;

    private readonly Priderel.Shared.Mobile.Framework.Logging.ILogger _logger;

    private readonly JsonSerializerSettings _defaultJsonSerializerSettings;
    private readonly JsonSerializerSettings _responseJsonSerializerSettings;
    /// <summary>
    /// Replaced by SetupClientAsync and LoginUserAsync whenever the session changes, and null until
    /// one of them has run.
    /// </summary>
    private HttpClient _client;
    private HttpClient _externalClient;
    /// <summary>
    /// The cookie jar behind _client; LoginUserAsync reads the session cookie from it after the
    /// login post.
    /// </summary>
    private CookieContainer _cookieContainer;
    /// <summary>
    /// Used both as the session cookie's name and as the secure-storage key for that cookie's
    /// value.
    /// </summary>
    private readonly string _cookieKey = "maternityNotes";

    public HttpService(
        IEventTrackerService eventTrackerService,
        IEventAggregator eventAggregator,
        ISecureStorage secureStorage,
        IDeviceInfo deviceInfo,
        Data.Repositories.Interfaces.IMobileUserRepository mobileUserRepository,
        IConfigurationRepository configurationRepository,
        IConnectivity connectivity,
        ILoggerService loggerService,
        IHttpHelper httpHelper)
    {
        _eventTrackerService = eventTrackerService;
        _eventAggregator = eventAggregator;
        _secureStorage = secureStorage;
        _mobileUserRepository = mobileUserRepository;
        _configurationRepository = configurationRepository;
        _deviceInfo = deviceInfo;
        _connectivity = connectivity;
        _httpHelper = httpHelper;
        IsTracingEnabled = true;
        Timeout = 30000;

        // Redirects are not followed here, so DownloadExternalFile can follow at most one hop
        // itself; this client keeps HttpClient's default timeout, because Timeout is applied only
        // in SetupClientAsync.
        HttpClientHandler handler = new HttpClientHandler
        {
            AllowAutoRedirect = false
        };

        _externalClient = new HttpClient(handler);

        _logger = loggerService.GetLogger(nameof(HttpService));

        // Used to serialize request bodies: camelCase names, nulls left out, and
        // TypeNameHandling.Auto writes $type only where a value's runtime type differs from its
        // declared type.
        _defaultJsonSerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            DefaultValueHandling = DefaultValueHandling.Include,
            TypeNameHandling = TypeNameHandling.Auto,
            NullValueHandling = NullValueHandling.Ignore,
            Formatting = Formatting.None,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
        };

        // Used to read replies; TypeNameHandling.None means $type entries in a reply do not pick
        // the type that gets created.
        _responseJsonSerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            DefaultValueHandling = DefaultValueHandling.Include,
            TypeNameHandling = TypeNameHandling.None,
            NullValueHandling = NullValueHandling.Ignore,
            Formatting = Formatting.None,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
        };
    }

    /// <summary>
    /// The device platform as text, posted in the login form.
    /// </summary>
    public string Platform => _deviceInfo.Platform.ToString();
    public string BaseUrl { get; set; }
    public bool IsTracingEnabled { get; set; }
    /// <summary>
    /// Read by SetupClientAsync as milliseconds, so 30000 gives a client timeout of 30 seconds.
    /// </summary>
    public int Timeout { get; set; }

    /// <summary>
    /// The stored cookie is removed first, so the client built next has no session until a login or
    /// SetClientWithCookie.
    /// </summary>
    public async Task Initialise(string baseUrl)
    {
        _secureStorage.Remove(_cookieKey);
        BaseUrl = baseUrl;
        await SetupClientAsync();
    }

    public async Task<Result<T>> Get<T>(string path, CancellationToken cancellationToken, bool isRetry = false)
    {
        // Captured only for the failure reports; the request is sent even when there is no
        // internet access.
        bool isOffline = _connectivity.NetworkAccess != NetworkAccess.Internet;

        HttpResponseMessage response = null;
        try
        {
            // Any exception, including cancellation and the client timeout, becomes a failed
            // Result after it is tracked.
            response = (await _client.GetAsync(path, cancellationToken).ConfigureAwait(false));
        }
        catch (Exception ex)
        {
            TrackException(path, HttpMethod.Get, ex, isOffline);
            return Result<T>.WasFailure($"Error parsing response: {ex.Message}");
        }

        if (response.IsSuccessStatusCode)
        {
            string resultContent = await response.Content.ReadAsStringAsync();

            try
            {
                return Result<T>.WasSuccess(JsonConvert.DeserializeObject<T>(resultContent, _responseJsonSerializerSettings));
            }
            catch (Exception ex)
            {
                return Result<T>.WasFailure($"Error parsing response: {ex.Message}");
            }
        }

        // The custom logout codes are checked before 401/302; after the event is published,
        // control falls through to the failure below.
        if (IsForceLogoutHttpStatusCode(response.StatusCode))
        {
            _eventAggregator.GetEvent<ForceMobileAppLogoutMsg>().Publish();
        }
        else if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Found)
        {
            if (!isRetry)
            {
                await RefreshSessionAsync(CancellationToken.None);
                return await Get<T>(path, cancellationToken, isRetry: true);
            }
        }

        // Fills in an empty ReasonPhrase, so the Result message and the tracked StatusDescription
        // have text.
        HandleNullResponseStatusDescription(response);
        TrackFailure(response, isOffline);
        return Result<T>.WasFailure(response.ReasonPhrase);
    }

    public async Task<Result<T>> Post<T>(string path, object data, CancellationToken cancellationToken, bool isRetry = false)
    {
        bool isOffline = _connectivity.NetworkAccess != NetworkAccess.Internet;
        // The body is built before the request, so a serialization exception is thrown to the
        // caller instead of turning into a failed Result.
        StringContent content = new StringContent(JsonConvert.SerializeObject(data, _defaultJsonSerializerSettings), Encoding.UTF8, "application/json");

        HttpResponseMessage response = null;
        try
        {
            response = (await _client.PostAsync(path, content, cancellationToken).ConfigureAwait(false));
        }
        catch (Exception ex)
        {
            TrackException(path, HttpMethod.Post, ex, isOffline);
            return Result<T>.WasFailure($"Error parsing response: {ex.Message}");
        }

        if (response.IsSuccessStatusCode)
        {
            string resultContent = await response.Content.ReadAsStringAsync();

            try
            {
                return Result<T>.WasSuccess(JsonConvert.DeserializeObject<T>(resultContent, _responseJsonSerializerSettings));
            }
            catch (Exception ex)
            {
                return Result<T>.WasFailure($"Error parsing response: {ex.Message}");
            }
        }

        if (IsForceLogoutHttpStatusCode(response.StatusCode))
        {
            _eventAggregator.GetEvent<ForceMobileAppLogoutMsg>().Publish();
        }
        else if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Found)
        {
            if (!isRetry)
            {
                // Unlike Get, Post also records an analytics event before the refresh.
                // RefreshSessionAsync itself posts with isRetry true, so a 401 there ends without
                // another refresh.
                _eventTrackerService.SendEvent(AnalyticsEventType.MobileAppUnAuthorised);

                await RefreshSessionAsync(CancellationToken.None);
                return await Post<T>(path, data, cancellationToken, isRetry: true);
            }
        }

        HandleNullResponseStatusDescription(response);
        TrackFailure(response, isOffline);
        return Result<T>.WasFailure(response.ReasonPhrase);
    }

    public async Task<Stream> DownloadExternalFile(string url, CancellationToken cancellationToken, bool retry = true)
    {
        bool isOffline = _connectivity.NetworkAccess != NetworkAccess.Internet;

        try
        {
            HttpRequestMessage request = new(HttpMethod.Get, url);
            request.Headers.Add("Accept", "*/*");

            var response = await _externalClient.SendAsync(request, cancellationToken).ConfigureAwait(false);

            // The redirect is followed with retry false, so a second redirect is not followed and,
            // being a non-success status, gives null.
            if ((response.StatusCode is HttpStatusCode.Found or HttpStatusCode.Moved) && retry)
            {
                string redirectUrl = response.Headers.Location?.ToString();
                return await DownloadExternalFile(redirectUrl, cancellationToken, retry: false).ConfigureAwait(false);
            }

            if (response.IsSuccessStatusCode)
            {
                // The caller owns the returned stream and must dispose it.
                return await response.Content.ReadAsStreamAsync();
            }
        }
        catch (Exception ex)
        {
            TrackException(url, HttpMethod.Get, ex, isOffline);
        }

        // Reached for any non-success status or any exception; only exceptions are tracked, and
        // error statuses return null silently.
        return null;
    }

    /// <summary>
    /// SetupClientAsync replaces the new jar with one built from secure storage, which is now
    /// empty, so _client ends up with no session. _externalClient is also rebuilt with a fresh
    /// handler.
    /// </summary>
    public async Task ClearCurrentCookiesAsync()
    {
        _cookieContainer = new CookieContainer();

        _secureStorage.Remove(_cookieKey);

        await SetupClientAsync().ConfigureAwait(false);

        HttpClientHandler handler = new HttpClientHandler
        {
            AllowAutoRedirect = false
        };

        _externalClient = new HttpClient(handler);
    }

    public async Task<Result<FileDownloadResponse>> DownloadFile(string path, CancellationToken cancellationToken)
    {
        bool isOffline = _connectivity.NetworkAccess != NetworkAccess.Internet;

        HttpResponseMessage response = null;
        try
        {
            response = (await _client.GetAsync(path, cancellationToken).ConfigureAwait(false));
        }
        catch (Exception ex)
        {
            TrackException(path, HttpMethod.Get, ex, isOffline);
            return Result<FileDownloadResponse>.WasFailure($"Error parsing response: {ex.Message}");
        }

        if (response.IsSuccessStatusCode)
        {
            // Uses the parsed disposition, preferring the extended file name, with quotes removed;
            // without Content-Disposition the name and extension end up empty.
            ContentDispositionHeaderValue disposition = response.Content.Headers.ContentDisposition;
            string fileFullName = (disposition?.FileNameStar ?? disposition?.FileName)?.Trim('"') ?? string.Empty;
            // Takes the text from the last dot of the file name, e.g. "a.b.pdf" gives ".pdf".
            string fileExtension = Path.GetExtension(fileFullName);

            FileDownloadResponse fileDownload = new FileDownloadResponse()
            {
                FileContents = await response.Content.ReadAsByteArrayAsync(),
                FileFullName = fileFullName,
                FileExtension = fileExtension
            };

            return Result<FileDownloadResponse>.WasSuccess(fileDownload);
        }

        // A 302 here is only reported with an analytics event. Unlike Get and Post, no session
        // refresh or retry happens.
        if (response.StatusCode == HttpStatusCode.Found)
        {
            _eventTrackerService.SendEvent(AnalyticsEventType.MobileAppFileDownloadUnAuthorised);
        }

        HandleNullResponseStatusDescription(response);
        TrackFailure(response, isOffline);
        return Result<FileDownloadResponse>.WasFailure(response.ReasonPhrase);
    }

    public async Task<Result<string>> DownloadVideoStreamToFileAsync(string url, string localFilePath, CancellationToken cancellationToken)
    {
        bool isOffline = _connectivity.NetworkAccess != NetworkAccess.Internet;

        try
        {
            // An error status is tracked and reported as a failure before the body is read.
            var streamResult = await _client.GetAsync(url, cancellationToken);
            if (!streamResult.IsSuccessStatusCode)
            {
                HandleNullResponseStatusDescription(streamResult);
                TrackFailure(streamResult, isOffline);
                return Result<string>.WasFailure(string.Empty);
            }
            // The whole body is buffered in memory before it is written to disk.
            var videoData = await streamResult.Content.ReadAsByteArrayAsync();

            // An empty reply counts as a failure and is tracked with its own data, because the
            // response carries no error status.
            if (videoData == null || !videoData.Any())
            {
                var endPoint = GetEndpoint(url);

                var errorData = new Dictionary<string, string>
                {
                    { "BaseUrl", BaseUrl },
                    { "Path", url },
                    { "Endpoint", endPoint },
                    { "Method", HttpMethod.Get.ToString() },
                    { "ErrorMessage", "An attempt to download a video failed - no data returned from the API." },
                    { "IsOffline", isOffline.ToString() }
                };

                TrackFailure(endPoint, errorData, isOffline);
                return Result<string>.WasFailure(string.Empty);
            }

            // Creates any missing parent folders; WriteAllBytesAsync then replaces an existing
            // file at that path.
            Directory.CreateDirectory(Path.GetDirectoryName(localFilePath));

            await File.WriteAllBytesAsync(localFilePath, videoData);

            return Result<string>.WasSuccess(localFilePath);
        }
        catch (Exception ex)
        {
            TrackException(url, HttpMethod.Get, ex, isOffline);
            return Result<string>.WasFailure(string.Empty);
        }
    }

    /// <summary>
    /// Flow: a fresh jar shared by _client and a short-lived login client; a GET of the base page;
    /// the __RequestVerificationToken hidden input scraped from its HTML; and a form post of
    /// credentials to Register/Login. Redirects are not followed, so a 302 reply means success. If
    /// the jar then holds the _cookieKey cookie, it is stored and _client is rebuilt. The custom
    /// account codes throw WebExceptions whose messages IsForceLogoutWebException recognises. Any
    /// other status returns false.
    /// </summary>
    public async Task<bool> LoginUserAsync(string email, string password, CancellationToken cancellationToken, bool refresh = false)
    {
        var userLoggedIn = false;

        _cookieContainer = new CookieContainer();

        HttpClientHandler handler = new HttpClientHandler
        {
            CookieContainer = _cookieContainer,
            UseCookies = true,
            AllowAutoRedirect = false,
        };

        // _client is replaced at once and shares the login jar; SetClientWithCookie replaces it
        // again with a timed client when a session cookie comes back.
        _client = new HttpClient(handler);
        _client.BaseAddress = new Uri(BaseUrl);
        _client.DefaultRequestHeaders.Accept.Clear();

        _httpHelper.ForceRemovalOfSessionAndRequestVerificationCookies();

        using (HttpClientHandler loginPageHandler = new HttpClientHandler()
        {
            AllowAutoRedirect = false,
            CookieContainer = _cookieContainer,
            UseCookies = true
        })

        using (HttpClient client = new HttpClient(loginPageHandler)
        {
            BaseAddress = new Uri(BaseUrl)
        })
        {
            client.DefaultRequestHeaders.Accept.Clear();

            // GetStringAsync throws HttpRequestException on a non-success status, and that
            // exception reaches the caller.
            var loginPage = await client.GetStringAsync(string.Empty);

            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(loginPage);
            // The token from the page is posted back with the credentials, and the shared jar
            // carries any cookies set by this GET into the POST.
            HtmlNode? refererToken = doc.DocumentNode.Descendants("input").FirstOrDefault(x => x.Attributes["name"].Value == "__RequestVerificationToken");

            FormUrlEncodedContent formUrlEncodedContent = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                {"UserName", email},
                {"Password", password},
                {"__RequestVerificationToken", refererToken.Attributes["value"].Value},
                {"Platform", Platform},
                {"Application", Priderel.PatientPortal.ServiceModels.Helpers.MobileAppHelpers.PatientPortalApplication.MaternityNotesUK.ToString()}
            });

            var response = await client.PostAsync("Register/Login", formUrlEncodedContent, cancellationToken).ConfigureAwait(false);

            // Looks up the cookie for the login request's URI, which is BaseUrl combined with
            // Register/Login.
            Cookie cookie = _cookieContainer == null ?
                throw new WebException("No session id was returned by server") :
                _cookieContainer.GetCookies(response.RequestMessage.RequestUri).Cast<Cookie>().FirstOrDefault(x => x.Name == _cookieKey);

            if (cookie != null)
            {
                await SetClientWithCookie(cookie.Value);
            }

            switch (response.StatusCode)
            {
                case HttpStatusCode.Found:
                    userLoggedIn = true;
                    break;
                case (HttpStatusCode)Priderel.PatientPortal.ServiceModels.Http.HttpStatusCode.CustomHttpStatusCode.UserAccountIsDisabled:
                    throw new WebException("UserAccountIsDisabled");
                case (HttpStatusCode)Priderel.PatientPortal.ServiceModels.Http.HttpStatusCode.CustomHttpStatusCode.UserAccountRequiresPasswordReset:
                    throw new WebException("UserAccountRequiresPasswordReset");
                case (HttpStatusCode)Priderel.PatientPortal.ServiceModels.Http.HttpStatusCode.CustomHttpStatusCode.ForceMobileAppLogout:
                    // During a refresh, a forced logout publishes the event and returns false
                    // instead of throwing, because RefreshSessionAsync is already handling it.
                    if (refresh)
                    {
                        _eventAggregator.GetEvent<ForceMobileAppLogoutMsg>().Publish();
                        break;
                    }
                    throw new WebException("ForceMobileAppLogout");
                case HttpStatusCode.InternalServerError:
                    throw new WebException("Internal Server Error");
                default:
                    userLoggedIn = false;
                    break;
            }
        }

        return userLoggedIn;
    }

    public async Task SetClientWithCookie(string cookie)
    {
        await _secureStorage.SetAsync(_cookieKey, cookie);
        await SetupClientAsync();
    }

    /// <summary>
    /// The provider type comes from configuration and defaults to Standard. With no stored user the
    /// result is false. Standard logs in again with the stored username and password. NhsLogin
    /// exchanges the stored REFRESH_TOKEN at the external login API for a new cookie and passes
    /// along the demographic-drift details from the reply.
    /// </summary>
    public async Task<RefreshSessionResult> RefreshSessionAsync(CancellationToken cancellationToken)
    {
        var identityProviderConfigValue = (await _configurationRepository.GetOrDefaultConfigurationAsync("IDENTITY_PROVIDER_TYPE", IdentityProviderType.Standard.ToString())).Value;

        // If parsing fails, identityProviderType keeps the enum's default value.
        Enum.TryParse(identityProviderConfigValue, out IdentityProviderType identityProviderType);

        var credentials = await _mobileUserRepository.GetCurrentUser();

        if (credentials is not null)
        {
            if (identityProviderType is IdentityProviderType.Standard)
            {
                try
                {
                    return new RefreshSessionResult(await LoginUserAsync(credentials.Username, credentials.Password, cancellationToken, true));
                }
                catch (WebException ex)
                {
                    // Only the three account-state messages publish a logout; other WebExceptions
                    // just end in a false result. Exceptions of other types are not caught here.
                    if (IsForceLogoutWebException(ex.Message))
                    {
                        _eventAggregator.GetEvent<ForceMobileAppLogoutMsg>().Publish();
                    }
                }

                return new RefreshSessionResult(false);
            }
            else if (identityProviderType is IdentityProviderType.NhsLogin)
            {
                var refreshToken = await _configurationRepository.GetConfigurationAsync("REFRESH_TOKEN");

                if (refreshToken?.Value == null)
                {
                    return new RefreshSessionResult(false);
                }

                var appInstanceId = await _configurationRepository.GetGuidConfigurationItemAsync("APP_INSTANCE_ID").ConfigureAwait(false);

                var loginInput = new MobileAppLoginInput(new Guid(credentials.Id), identityProviderType, refreshToken.Value, appInstanceId);

                // isRetry is true, so a 401 from this call fails directly instead of starting
                // another refresh.
                var result = await Post<MobileAppLoginResponse>("api/ExternalIdentityProviderLoginApi/Login", loginInput, cancellationToken, true).ConfigureAwait(false);

                if (result.Success)
                {
                    await SetClientWithCookie(result.Value.Cookie);
                    return new RefreshSessionResult(result.Success, result.Value.IsDemographicDriftDetected, result.Value.DemographicDriftDetails);
                }

                // "Unauthorized" is the reason phrase of a 401 reply; the exception travels up
                // through Get or Post to their caller.
                if (result.Message == "Unauthorized")
                {
                    throw new WebException(result.Message);
                }
                else if (result.Message == Priderel.PatientPortal.ServiceModels.Http.HttpStatusCode.CustomHttpStatusCode.ForceMobileAppReauthenticate.ToString())
                {
                    _eventAggregator.GetEvent<ForceMobileAppReauthenticateMsg>().Publish();
                }
            }
        }

        return new RefreshSessionResult(false);
    }

    /// <summary>
    /// Matches the messages of the WebExceptions that LoginUserAsync throws for the three
    /// account-state codes.
    /// </summary>
    private bool IsForceLogoutWebException(string message) =>
        message == "ForceMobileAppLogout" ||
        message == "UserAccountRequiresPasswordReset" ||
        message == "UserAccountIsDisabled";

    /// <summary>
    /// The same three account states as IsForceLogoutWebException, here as reply status codes.
    /// </summary>
    private bool IsForceLogoutHttpStatusCode(HttpStatusCode status) =>
        status == (HttpStatusCode)Priderel.PatientPortal.ServiceModels.Http.HttpStatusCode.CustomHttpStatusCode.ForceMobileAppLogout ||
        status == (HttpStatusCode)Priderel.PatientPortal.ServiceModels.Http.HttpStatusCode.CustomHttpStatusCode.UserAccountRequiresPasswordReset ||
        status == (HttpStatusCode)Priderel.PatientPortal.ServiceModels.Http.HttpStatusCode.CustomHttpStatusCode.UserAccountIsDisabled;

    private void HandleNullResponseStatusDescription(HttpResponseMessage response)
    {
        if (string.IsNullOrEmpty(response.ReasonPhrase))
        {
            response.ReasonPhrase = GetStatusDescriptionForCustomHttpStatusCode(response.StatusCode);
        }
    }

    /// <summary>
    /// Only ForceMobileAppReauthenticate gets its custom enum name. Every other code uses the
    /// HttpStatusCode name, e.g. 404 gives "NotFound", and a code with no such name gives its
    /// number as text.
    /// </summary>
    private string GetStatusDescriptionForCustomHttpStatusCode(HttpStatusCode statusCode)
    {
        switch ((Priderel.PatientPortal.ServiceModels.Http.HttpStatusCode.CustomHttpStatusCode)statusCode)
        {
            case Priderel.PatientPortal.ServiceModels.Http.HttpStatusCode.CustomHttpStatusCode.ForceMobileAppReauthenticate:
                return Priderel.PatientPortal.ServiceModels.Http.HttpStatusCode.CustomHttpStatusCode.ForceMobileAppReauthenticate.ToString();
            default:
                return statusCode.ToString();
        }
    }

    /// <summary>
    /// Rebuilds _client from the stored cookie; this handler uses cookies and, like the login
    /// client, does not follow redirects.
    /// </summary>
    private async Task SetupClientAsync()
    {
        // Runs before the stored cookie is read, each time the client is rebuilt.
        _httpHelper.ForceRemovalOfSessionAndRequestVerificationCookies();
        _cookieContainer = await SetupCookieContainerAsync().ConfigureAwait(false);

        HttpClientHandler handler = new HttpClientHandler
        {
            CookieContainer = _cookieContainer,
            AllowAutoRedirect = false
        };

        _client = new HttpClient(handler);
        // new Uri throws when BaseUrl is null or not absolute, which is why Initialise sets
        // BaseUrl before this runs.
        _client.BaseAddress = new Uri(BaseUrl);

        _client.Timeout = TimeSpan.FromMilliseconds(Timeout);
    }

    private async Task<CookieContainer> SetupCookieContainerAsync()
    {
        CookieContainer cookieContainer = new CookieContainer();

        var cookie = await _secureStorage.GetAsync(_cookieKey).ConfigureAwait(false);

        if (!string.IsNullOrEmpty(cookie))
        {
            Uri uri = new Uri(new Uri(BaseUrl).GetLeftPart(UriPartial.Authority));
            // SetCookies parses header-style "name=value" text, giving a cookie named _cookieKey
            // that holds the stored value.
            cookieContainer.SetCookies(uri, $"{_cookieKey}={cookie}");
        }

        return cookieContainer;
    }

    private void TrackFailure(HttpResponseMessage response, bool isOffline)
    {
        // LocalPath leaves out the query string, so the logged endpoint groups requests that
        // differ only in their parameters.
        string path = response.RequestMessage?.RequestUri?.LocalPath;

        Dictionary<string, string> errorData = new Dictionary<string, string>
        {
            { "BaseUrl", BaseUrl },
            { "Path", response.RequestMessage.RequestUri.ToString() },
            { "Endpoint", path },
            { "Method", response.RequestMessage.Method.ToString() },
            { "StatusMessage", response.StatusCode.ToString() },
            { "StatusDescription", response.ReasonPhrase },
            { "IsOffline", isOffline.ToString() }
        };

        TrackFailure(path, errorData, isOffline);
    }

    /// <summary>
    /// Shared by the response-based overload and the empty-video case, which builds its own error
    /// data.
    /// </summary>
    private void TrackFailure(string endpoint, Dictionary<string, string> errorData, bool isOffline)
    {
        _eventTrackerService.SendEvent(AnalyticsEventType.ApiRequestFailure, errorData);
        _logger.Error("An api call failed", new Exception($"An api call to {endpoint} failed while {(isOffline ? "offline" : "online")}"));
    }

    private void TrackException(string path, HttpMethod method, Exception exception, bool isOffline)
    {
        var endPoint = GetEndpoint(path);

        var apiExceptionData = new Dictionary<string, string>
        {
            { "BaseUrl", BaseUrl },
            { "Path", path},
            { "Endpoint", endPoint},
            { "Method", method.Method},
            { "ExceptionMessage", exception.Message },
            { "InnerExceptionMessage", exception.InnerException?.Message },
            { "IsOffline", isOffline.ToString() }
        };
        _eventTrackerService.SendEvent(AnalyticsEventType.ApiRequestException, apiExceptionData);
        // The original exception becomes the inner exception, so its stack trace reaches the log.
        _logger.Error("An exception occurred while making an api call", new Exception($"An exception occurred while making an api call to {endPoint} while {(isOffline ? "offline" : "online")}. See innner exception for more details.", exception));
    }

    /// <summary>
    /// Keeps only the leading segments of a relative path so related calls group together.
    /// "api/v1/Notes/Get/5" keeps 4 segments and gives "api/v1/Notes/Get"; "api/Files/Get/12" keeps
    /// 3 and gives "api/Files/Get"; any other path keeps 2. Any exception, such as a null path,
    /// yields an empty string.
    /// </summary>
    private string GetEndpoint(string fullPath)
    {
        string path = string.Empty;
        try
        {
            var portionCount = fullPath.StartsWith("api/v") ? 4 : fullPath.StartsWith("api/") ? 3 : 2;

            List<string> pathParts = fullPath.Split('/').ToList();
            if (pathParts.Count > portionCount)
            {
                pathParts = pathParts.Take(portionCount).ToList();
            }

            path = string.Join("/", pathParts);
        }
        catch (Exception)
        {
        }
        return path;
    }
}
