/*
 * Provides the app's HTTP access to one web API and to external file URLs, with a session cookie
 * persisted in secure storage. Initialise or LoginUserAsync must run first, because they create
 * the REST client that every request method uses. SetupClientAsync rebuilds that client from the
 * stored cookie whenever the session changes. Get, Post, Put and Delete retry once after
 * RefreshSessionAsync when the server answers 401 or 302, and publish a force-logout event for the
 * custom logout statuses. RefreshSessionAsync either logs in again with stored credentials or
 * posts a stored refresh token, depending on the configured identity provider. Failures and
 * exceptions go to the analytics tracker and the logger with a shortened endpoint.
 */
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Models.Auth;
using BadgerNotes.Models.MessageTypes;
using BadgerNotes.Services.WebServices.Http.Interfaces;
using Priderel.PatientPortal.ServiceModels.Helpers.MobileAppHelpers;
using Priderel.PatientPortal.ServiceModels.Http;
using Priderel.PatientPortal.ServiceModels.IdentityProviders;
using Priderel.Shared.Mobile.Framework.EventTracker;
using Priderel.Shared.Mobile.Framework.EventTracker.Enums;
using Priderel.Shared.Mobile.Framework.Logging;
using HtmlAgilityPack;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Prism.Events;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;

namespace BadgerNotes.Services.WebServices.Http
{
    public class HttpService : IHttpService
    {
        #region Private Members

        private readonly IDeviceInfo _deviceInfo;
        private readonly ISecureStorage _secureStorage;
        private readonly IEventTrackerService _eventTrackerService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IMobileUserRepository _mobileUserRepository;
        private readonly IConfigurationRepository _configurationRepository;
        private readonly Xamarin.Essentials.Interfaces.IConnectivity _connectivity;
        private readonly ILogger _logger;
        /// <summary>
        /// Stays null until Initialise, LoginUserAsync or ClearCurrentCookiesAsync runs. Each
        /// session change replaces the whole instance instead of editing its cookies.
        /// </summary>
        private IRestClient _client;
        /// <summary>
        /// Has no base URL, so DownloadExternalFile passes absolute URLs. It is kept apart from
        /// _client so that external downloads never carry the API session cookie.
        /// </summary>
        private IRestClient _externalClient = new RestClient();
        /// <summary>
        /// Serves both as the secure-storage key and as the cookie name, which SetupCookieContainer
        /// and LoginUserAsync rely on matching.
        /// </summary>
        private string _cookieKey = "maternityNotes";
        /// <summary>
        /// Used only by Post&lt;T&gt; to deserialise response content. It matches the settings
        /// SetupClientAsync gives the client, so both paths read the same camel-case JSON.
        /// </summary>
        readonly JsonSerializerSettings _defaultJsonSerializerSettings;

        #endregion

        #region Public Members

        public HttpService(
            IEventTrackerService eventTrackerService, 
            IEventAggregator eventAggregator, 
            ISecureStorage secureStorage, 
            IDeviceInfo deviceInfo, 
            IMobileUserRepository mobileUserRepository, 
            IConfigurationRepository configurationRepository,
            Xamarin.Essentials.Interfaces.IConnectivity connectivity, 
            ILoggerService loggerService
            )
        {
            _eventTrackerService = eventTrackerService;
            _eventAggregator = eventAggregator;
            _secureStorage = secureStorage;
            _mobileUserRepository = mobileUserRepository;
            _configurationRepository = configurationRepository;
            _deviceInfo = deviceInfo;
            _connectivity = connectivity;

            IsTracingEnabled = true;
            // RestSharp reads this as milliseconds, so requests time out after 30 seconds.
            // SetupClientAsync copies it into each new client, so a later change only applies
            // after the client is rebuilt.
            Timeout = 30000;
            // Redirects are not followed automatically, so DownloadExternalFile can read the
            // Location header itself and limit the redirects it follows to one.
            _externalClient.FollowRedirects = false;
            _logger = loggerService.GetLogger("HttpService");

            _defaultJsonSerializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                DefaultValueHandling = DefaultValueHandling.Include,
                TypeNameHandling = TypeNameHandling.None,
                NullValueHandling = NullValueHandling.Ignore,
                Formatting = Formatting.None,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
            };
        }

        public string Platform => _deviceInfo.Platform.ToString();

        public string BaseUrl { get; set; }

        public bool IsTracingEnabled { get; set; }

        public int Timeout { get; set; }

        /// <summary>
        /// The stored cookie is removed before the client is built, so the new client starts with
        /// an empty cookie container. BaseUrl has to be set before SetupClientAsync, which builds
        /// the client and the cookie URI from it.
        /// </summary>
        public async Task Initialise(string baseUrl)
        {
            _secureStorage.Remove(_cookieKey);

            BaseUrl = baseUrl;

            await SetupClientAsync();

        }

        /// <summary>
        /// The response is deserialised into T by the client's Newtonsoft serializer. On a 401 or
        /// 302 it refreshes the session and calls itself once with isRetry true, so there is never
        /// a second refresh for the same request. All other failures get a status description
        /// filled in, are tracked, and come back as a failed Result.
        /// </summary>
        public async Task<Result<T>> Get<T>(string path, CancellationToken cancellationToken, bool isRetry = false)
        {
            var restRequest = new RestRequest(path)
            {
                Method = Method.GET,
            };

            // Network access is read before the call, so the tracked IsOffline value reflects the
            // state when the request was sent.
            var isOffline = _connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet;

            var response = await _client.ExecuteAsync<T>(restRequest, cancellationToken).ConfigureAwait(false);

            if (response.IsSuccessful)
            {
                return Result<T>.WasSuccess(response.Data);
            }

            // A force-logout status only publishes the event. It then falls through to tracking
            // and returns a failure, so the caller still gets a result.
            if (IsForceLogoutHttpStatusCode(response.StatusCode))
            {
                _eventAggregator.GetEvent<ForceMobileAppLogoutMsg>().Publish();
            }
            else if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Found)
            {
                // The refresh runs with CancellationToken.None, so cancelling the caller's request
                // cannot interrupt a half-finished session refresh. The RefreshSessionResult is
                // ignored and the request is retried whatever it returned. A WebException that
                // RefreshSessionAsync throws is not caught here.
                if (!isRetry)
                {
                    await RefreshSessionAsync(CancellationToken.None);
                    return await Get<T>(path, cancellationToken, true);
                }
            }

            HandleNullResponseStatusDescription(response);
            TrackFailure(response, isOffline);

            return Result<T>.WasFailure(response.StatusDescription);
        }

        /// <summary>
        /// Follows the same path as Get, but sends data as a JSON body. RefreshSessionAsync calls
        /// it with isRetry true, so a 401 on the login endpoint does not start another refresh.
        /// </summary>
        public async Task<Result<T>> Post<T>(string path, object data, CancellationToken cancellationToken, bool isRetry = false)
        {
            var restRequest = new RestRequest(path)
            {
                Method = Method.POST
            }.AddJsonBody(data);
            
            var isOffline = _connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet;

            // The client returns the raw response here, and the content is deserialised below with
            // _defaultJsonSerializerSettings instead of by the client.
            var response = await _client.ExecuteAsync<object>(restRequest, cancellationToken).ConfigureAwait(false);

            if (response.IsSuccessful)
            {
                return Result<T>.WasSuccess(JsonConvert.DeserializeObject<T>(response.Content, _defaultJsonSerializerSettings));
            }

            if (IsForceLogoutHttpStatusCode(response.StatusCode))
            {
                _eventAggregator.GetEvent<ForceMobileAppLogoutMsg>().Publish();
            }
            else if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Found)
            {
                if (!isRetry)
                {
                    await RefreshSessionAsync(CancellationToken.None);
                    return await Post<T>(path, data, cancellationToken, true);
                }
            }

            HandleNullResponseStatusDescription(response);
            TrackFailure(response, isOffline);

            return Result<T>.WasFailure(response.StatusDescription);
        }

        /// <summary>
        /// Follows the same retry and force-logout path as Post&lt;T&gt;. It only reports success
        /// or failure and never reads the response body.
        /// </summary>
        public async Task<Result> Post(string path, object data, CancellationToken cancellationToken, bool isRetry = false)
        {
            var restRequest = new RestRequest(path)
            {
                Method = Method.POST
            }.AddJsonBody(data);

            var isOffline = _connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet;

            var response = await _client.ExecuteAsync(restRequest, cancellationToken).ConfigureAwait(false);

            if (response.IsSuccessful)
            {
                return Result.WasSuccess();
            }

            if (IsForceLogoutHttpStatusCode(response.StatusCode))
            {
                _eventAggregator.GetEvent<ForceMobileAppLogoutMsg>().Publish();
            }
            else if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Found)
            {
                if (!isRetry)
                {
                    await RefreshSessionAsync(CancellationToken.None);
                    return await Post(path, data, cancellationToken, true);
                }
            }

            HandleNullResponseStatusDescription(response);
            TrackFailure(response, isOffline);

            return Result.WasFailure(response.StatusDescription);
        }

        /// <summary>
        /// The same single-retry flow as the non-generic Post, but sent as PUT.
        /// </summary>
        public async Task<Result> Put(string path, object data, CancellationToken cancellationToken, bool isRetry = false)
        {
            var restRequest = new RestRequest(path)
            {
                Method = Method.PUT
            }.AddJsonBody(data);

            var isOffline = _connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet;

            var response = await _client.ExecuteAsync(restRequest, cancellationToken).ConfigureAwait(false);

            if (response.IsSuccessful)
            {
                return Result.WasSuccess();
            }

            if (IsForceLogoutHttpStatusCode(response.StatusCode))
            {
                _eventAggregator.GetEvent<ForceMobileAppLogoutMsg>().Publish();
            }
            else if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Found)
            {
                if (!isRetry)
                {
                    await RefreshSessionAsync(CancellationToken.None);
                    return await Put(path, data, cancellationToken, true);
                }
            }

            HandleNullResponseStatusDescription(response);
            TrackFailure(response, isOffline);

            return Result.WasFailure(response.StatusDescription);
        }

        /// <summary>
        /// Fetches an absolute URL with the cookie-free external client and buffers the whole body
        /// in memory. A 301 or 302 is followed once: the recursive call passes retry false, so a
        /// second redirect is not followed and ends in null. Null is also returned for any other
        /// non-success status and for any exception, which is tracked first.
        /// </summary>
        public async Task<System.IO.Stream> DownloadExternalFile(string url, CancellationToken cancellationToken, bool retry = true)
        {
            var isOffline = _connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet;

            try
            {
                var request = new RestRequest(url, Method.GET);
                request.AddHeader("Accept", "*/*");

                var response = await _externalClient.ExecuteAsync(request, cancellationToken).ConfigureAwait(false);

                if ((response.StatusCode == System.Net.HttpStatusCode.Found || response.StatusCode == System.Net.HttpStatusCode.Moved) && retry)
                {
                    // If there is no Location header, redirectedUrl is null. The recursive call
                    // then fails inside the try and returns null after tracking the exception.
                    var redirectedUrl = response.Headers.Where(x => x.Name == "Location").Select(x => x.Value).FirstOrDefault() as string;
                    return await DownloadExternalFile(redirectedUrl, cancellationToken, false).ConfigureAwait(false);
                }

                if (response.IsSuccessful)
                {
                    // The returned stream is rewound to its start after Write, so a reader can
                    // read it directly.
                    var ms = new System.IO.MemoryStream();
                    ms.Write(response.RawBytes, 0, response.RawBytes.Length);
                    ms.Position = 0;
                    return ms;
                }
            }
            catch (Exception ex)
            {
                TrackException(url, HttpMethod.Get, ex, isOffline);
            }

            return null;
        }

        /// <summary>
        /// SetupClientAsync finds no stored cookie after the removal, so the rebuilt _client has an
        /// empty container. The external client is replaced as well, which drops any cookies it
        /// collected.
        /// </summary>
        public async Task ClearCurrentCookiesAsync()
        {
            _secureStorage.Remove(_cookieKey);

            await SetupClientAsync().ConfigureAwait(false);
            _externalClient = new RestClient();
        }

        /// <summary>
        /// Downloads through the session client, but without the refresh-and-retry or force-logout
        /// handling that Get has. The file name and extension are taken from the
        /// Content-Disposition header, and both are empty when the header is missing.
        /// </summary>
        public async Task<Result<FileDownloadResponse>> DownloadFile(string path, CancellationToken cancellationToken)
        {
            var restRequest = new RestRequest(path)
            {
                Method = Method.GET
            };

            var isOffline = _connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet;

            var response = await _client.ExecuteAsync(restRequest, cancellationToken).ConfigureAwait(false);

            if (response.IsSuccessful)
            {
                var details = response.Headers.Where(header => header.Name == "Content-Disposition").FirstOrDefault()?.Value?.ToString() ?? string.Empty;

                // The second space-separated token is used, minus "filename=". So "attachment;
                // filename=report.pdf" gives "report.pdf", and a quoted filename keeps its quotes.
                // A header with no space gives an empty name.
                string name = details.Contains(' ') ? details.Split(' ')[1].Replace("filename=", string.Empty) : string.Empty;
                // The text after the last dot is used, without quotes, so "filename=report.pdf"
                // gives ".pdf", and "filename=a.b.pdf" also gives ".pdf".
                string extenstion = details.Contains('.') ? $".{details.Split('.').Last().Trim('"')}" : string.Empty;

                return Result<FileDownloadResponse>.WasSuccess(new FileDownloadResponse
                {
                    FileContents = response.RawBytes,
                    FileFullName = name,
                    FileExtension = extenstion
                });
            }

            HandleNullResponseStatusDescription(response);
            TrackFailure(response, isOffline);

            return Result<FileDownloadResponse>.WasFailure(response.StatusDescription);
        }

        /// <summary>
        /// Loads the whole response into memory and then writes it to localFilePath, replacing any
        /// existing file. There is no session refresh. Every failure path returns an empty failure
        /// message, so callers can only check Success.
        /// </summary>
        public async Task<Result<string>> DownloadVideoStreamToFile(string url,
            string localFilePath,
            CancellationToken cancellationToken)
        {
                var request = new RestRequest(url)
                {
                    Method = Method.GET
                 };

                var isOffline = _connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet;

                try
                {
                    // An asynchronous call that honours the cancellation token. An error status,
                    // an empty byte array and null all count as failure.
                    var response = await _client.ExecuteAsync(request, cancellationToken).ConfigureAwait(false);
                    var bytes = response.IsSuccessful ? response.RawBytes : null;

                    if (bytes == null || !bytes.Any())
                    {
                        // There is no IRestResponse to pass to the other overload here, so the
                        // error data is built by hand, with a fixed message.
                        var endpointDownloadVideo = GetEndpoint(url);

                        var errorDataDownloadVideo = new Dictionary<string, string>()
                    {
                        { "BaseUrl", BaseUrl },
                        { "Path", url },
                        { "Endpoint", endpointDownloadVideo },
                        { "Method", Method.GET.ToString() },
                        { "ErrorMessage", "An attempt to download a video failed - no data returned from the API." },
                        { "IsOffline", isOffline.ToString() }
                    };

                        TrackFailure(endpointDownloadVideo, errorDataDownloadVideo, isOffline);
                        return Result<string>.WasFailure(string.Empty);
                    }

                    // Missing parent folders are created first, because WriteAllBytes throws when
                    // the directory does not exist. That exception, like a write failure, is
                    // caught below.
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(localFilePath));
                    System.IO.File.WriteAllBytes(localFilePath, bytes);

                    return Result<string>.WasSuccess(localFilePath);
                }
                catch (Exception ex)
                {
                    TrackException(url, HttpMethod.Get, ex, isOffline);
                    return Result<string>.WasFailure(string.Empty);
                }
        }

        /// <summary>
        /// Sends the file as a multipart form field named "file", with the file's own name and the
        /// given content type. On success it returns the raw response body as text. Exceptions,
        /// such as an unreadable path, are tracked and returned as a failure carrying the exception
        /// message.
        /// </summary>
        public async Task<Result<string>> UploadFile(string path, string filePath, string contentType, CancellationToken cancellationToken)
        {
            var isOffline = _connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet;

            try
            {
                var fileInfo = new System.IO.FileInfo(filePath);
                // The whole file is read into memory before sending, so memory use grows with the
                // file size.
                byte[] fileBytes = System.IO.File.ReadAllBytes(filePath);

                var request = new RestRequest(path, Method.POST)
                    .AddFileBytes("file", fileBytes, fileInfo.Name, contentType);

                var response = await _client.ExecuteAsync(request, cancellationToken).ConfigureAwait(false);

                if (response.IsSuccessful)
                {
                    return Result<string>.WasSuccess(response.Content);
                }

                HandleNullResponseStatusDescription(response);
                TrackFailure(response, isOffline);

                return Result<string>.WasFailure(response.StatusDescription);
            }
            catch (Exception ex)
            {
                TrackException(path, HttpMethod.Post, ex, isOffline);
                return Result<string>.WasFailure(ex.Message);
            }
        }

        /// <summary>
        /// Uses the same single-retry and force-logout flow as Put, but sends no body.
        /// </summary>
        public async Task<Result> Delete(string path, CancellationToken cancellationToken, bool isRetry = false)
        {
            var restRequest = new RestRequest(path)
            {
                Method = Method.DELETE
            };

            var isOffline = _connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet;

            var response = await _client.ExecuteAsync(restRequest, cancellationToken);

            if (response.IsSuccessful)
            {
                return Result.WasSuccess();
            }

            if (IsForceLogoutHttpStatusCode(response.StatusCode))
            {
                _eventAggregator.GetEvent<ForceMobileAppLogoutMsg>().Publish();
            }
            else if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Found)
            {
                if (!isRetry)
                {
                    await RefreshSessionAsync(CancellationToken.None);
                    return await Delete(path, cancellationToken, true);
                }
            }

            HandleNullResponseStatusDescription(response);
            TrackFailure(response, isOffline);

            return Result.WasFailure(response.StatusDescription);
        }

        /// <summary>
        /// Performs a form login. It fetches the base page, reads the hidden
        /// __RequestVerificationToken input from the HTML, and posts the credentials with that
        /// token to Register/Login. Returns true only for a 302 response. The custom account
        /// statuses and a 500 throw a WebException, whose message IsForceLogoutWebException
        /// matches. Any other status returns false.
        /// </summary>
        public async Task<bool> LoginUserAsync(string email, string password, CancellationToken cancellationToken, bool refresh = false)
        {
            var userLoggedIn = false;

            // A fresh client and container replace the current session. If no session cookie comes
            // back, _client stays this bare client without the JSON settings or timeout that
            // SetupClientAsync applies.
            _client = new RestClient(BaseUrl)
            {
                CookieContainer = new CookieContainer()
            };

            // The handler shares _client's cookie container, so cookies set by the page fetch and
            // the login post land where _client can read them. Auto-redirect is off so that the
            // 302 stays visible as the success signal.
            var httpClientHandler = new HttpClientHandler()
            {
                AllowAutoRedirect = false,
                CookieContainer = _client.CookieContainer,
                UseCookies = true
            };

            using (var client = new HttpClient(httpClientHandler))
            {
                //1
                client.BaseAddress = new Uri(BaseUrl);

                client.DefaultRequestHeaders.Accept.Clear();

                //2
                string resultContent = await client.GetStringAsync(string.Empty);

                //3
                var _HtmlDocument = new HtmlAgilityPack.HtmlDocument();
                // The HTML is parsed so the anti-forgery token from the login page can be sent
                // back in the form; it pairs with the cookie set by the same GET.
                _HtmlDocument.LoadHtml(resultContent);

                //4
                HtmlAgilityPack.HtmlNode token =
                    _HtmlDocument.DocumentNode.Descendants("input").FirstOrDefault(x => x.Attributes["name"].Value == "__RequestVerificationToken");

                //5
                var httpContent = new FormUrlEncodedContent(new Dictionary<string, string>
                        {
                            {"UserName", email},
                            {"Password", password},
                            { "__RequestVerificationToken", token.Attributes["value"].Value },
                            { "Platform", Platform  },
                            { "Application", PatientPortalApplication.Default.ToString() }
                        });

                //6
                HttpResponseMessage response = await client.PostAsync("Register/Login", httpContent, cancellationToken).ConfigureAwait(false);

                if (_client.CookieContainer == null)
                {
                    throw new WebException("No session id was returned by server");
                }

                // Cookies are read for the URI the post was sent to, and only the one named
                // _cookieKey is kept.
                var cookies = _client.CookieContainer.GetCookies(response.RequestMessage.RequestUri).Cast<Cookie>();
                var cookie = cookies.FirstOrDefault(x => x.Name == _cookieKey);

                // The cookie is stored and the client rebuilt before the status is checked, so a
                // cookie is kept even when the switch below then throws or returns false.
                if (cookie != null)
                    await SetClientWithCookie(cookie.Value);

                switch (response.StatusCode)
                {
                    case HttpStatusCode.Found:
                        userLoggedIn = true;
                        break;
                    case (HttpStatusCode)CustomHttpStatusCode.UserAccountIsDisabled:
                        throw new WebException("UserAccountIsDisabled");
                    case (HttpStatusCode)CustomHttpStatusCode.UserAccountRequiresPasswordReset:
                        throw new WebException("UserAccountRequiresPasswordReset");
                    case HttpStatusCode.InternalServerError:
                        throw new WebException("Internal Server Error");
                    // During a refresh this status publishes the logout event and returns false
                    // instead of throwing. On an interactive login it throws, so the caller can
                    // handle it.
                    case (HttpStatusCode)CustomHttpStatusCode.MobileAppLogout:
                        if (refresh)
                        {
                            _eventAggregator.GetEvent<ForceMobileAppLogoutMsg>().Publish();
                            break;
                        }
                        throw new WebException("ForceMobileAppLogout");
                    default:
                        userLoggedIn = false;
                        break;
                }
            }

            return userLoggedIn;

        }

        /// <summary>
        /// Persists the cookie value first, because SetupClientAsync builds the new client's
        /// container from secure storage.
        /// </summary>
        public async Task SetClientWithCookie(string cookie)
        {
            await _secureStorage.SetAsync(_cookieKey, cookie);
            await SetupClientAsync();
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Re-establishes the session for the current stored user. IDENTITY_PROVIDER_TYPE selects
        /// the route, with AzureAd as the default. With no stored user, or when neither branch
        /// succeeds, it returns a result whose first value is false and whose drift details are
        /// null.
        /// </summary>
        public async Task<RefreshSessionResult> RefreshSessionAsync(CancellationToken cancellationToken)
        {
            IdentityProviderType identityProviderType;
            Enum.TryParse((await _configurationRepository.GetOrDefaultConfigurationAsync("IDENTITY_PROVIDER_TYPE", IdentityProviderType.AzureAd.ToString())).Value, out identityProviderType);
            IMobileUser credentials = await _mobileUserRepository.GetCurrentUser();

            if (credentials != null)
            {
                if (identityProviderType == IdentityProviderType.AzureAd)
                {
                    try
                    {
                        // Logs in again with the stored username and password. Passing refresh
                        // true makes a MobileAppLogout status publish the event instead of
                        // throwing.
                        return new RefreshSessionResult(await LoginUserAsync(credentials.Username, credentials.Password, cancellationToken, refresh: true), false, null);
                    }
                    catch(WebException exception)
                    {
                        // Only the three account-state messages publish a logout. Other
                        // WebExceptions are swallowed and give a false result, while
                        // non-WebExceptions propagate to the caller.
                        if (this.IsForceLogoutWebException(exception.Message))
                            _eventAggregator.GetEvent<ForceMobileAppLogoutMsg>().Publish();
                    }

                    return new RefreshSessionResult(false, false, null); ;
                }
                else if (identityProviderType == IdentityProviderType.EntraId)
                {
                    // A missing refresh token, or one with a null value, ends the refresh early
                    // with a false result and no request.
                    IConfiguration refreshToken = await _configurationRepository.GetConfigurationAsync("REFRESH_TOKEN");

                    if (refreshToken?.Value == null)
                    {
                        return new RefreshSessionResult(false, false, null);
                    }

                    Guid instanceIdAsGuid = await _configurationRepository.GetGuidConfigurationItemAsync("APP_INSTANCE_ID").ConfigureAwait(false);

                    MobileAppLoginInput mobileAppLoginInput = new MobileAppLoginInput(new Guid(credentials.Id), identityProviderType, refreshToken.Value, instanceIdAsGuid);

                    // isRetry true stops Post from calling RefreshSessionAsync again on a 401 or
                    // 302, which would otherwise recurse.
                    var result = await Post<MobileAppLoginResponse>("api/ExternalIdentityProviderLoginApi/Login", mobileAppLoginInput, cancellationToken, isRetry: true).ConfigureAwait(false);

                    if (result.Success)
                    {
                        // The response carries a new session cookie, which is stored and used to
                        // rebuild the client before the original request is retried.
                        await SetClientWithCookie(result.Value.Cookie);

                        return new RefreshSessionResult(result.Success, result.Value.IsDemographicDriftDetected, result.Value.DemographicDriftDetails);
                    }

                    // Post's failure message is the status description, so a 401 arrives as
                    // "Unauthorized". It is rethrown here and escapes through the Get, Post, Put
                    // or Delete call that triggered the refresh.
                    if (result.Message == "Unauthorized")
                    {
                        throw new WebException(result.Message);
                    }

                    // This custom status asks for a fresh sign-in rather than a logout, so it
                    // publishes the reauthenticate message and still returns false.
                    if (result.Message == Priderel.PatientPortal.ServiceModels.Http.HttpStatusCode.CustomHttpStatusCode.AppForceAuthenticationRequired.ToString())
                    {
                        _eventAggregator.GetEvent<ForceMobileAppReauthenticateMsg>().Publish();
                    }
                }
            }

            return new RefreshSessionResult(false, false, null); ;
        }

        private bool IsForceLogoutWebException(string message)
        {
            // These strings must match exactly the messages LoginUserAsync throws for the
            // account-state statuses.
            return message == "ForceMobileAppLogout" || message == "UserAccountRequiresPasswordReset" || message == "UserAccountIsDisabled";
        }

        private bool IsForceLogoutHttpStatusCode(HttpStatusCode status)
        {
            // These custom codes are compared as HTTP statuses because the server sends them as
            // the numeric response status.
            return (HttpStatusCode)CustomHttpStatusCode.MobileAppLogout == status || (HttpStatusCode)CustomHttpStatusCode.UserAccountRequiresPasswordReset == status || (HttpStatusCode)CustomHttpStatusCode.UserAccountIsDisabled == status;
        }

        /// <summary>
        /// Fills an empty status description so that the failure Result and the tracked data still
        /// carry a readable status. This changes the response object in place.
        /// </summary>
        private void HandleNullResponseStatusDescription(IRestResponse response)
        {
            if (string.IsNullOrEmpty(response.StatusDescription))
            {
                response.StatusDescription = GetCustomHttpStatusCode(response.StatusCode);
            }
        }

        private string GetCustomHttpStatusCode(HttpStatusCode statusCode)
        {
            // Any nonzero status is cast and named through the custom enum. Only status 0, which
            // RestSharp reports when no response arrived, falls back to the HttpStatusCode name.
            var customStatusCode = (CustomHttpStatusCode)statusCode;

            if (customStatusCode != default(CustomHttpStatusCode))
            {
                return customStatusCode.ToString();
            }

            return statusCode.ToString();
        }

        /// <summary>
        /// Builds a new client from BaseUrl, the current Timeout and the stored cookie. It replaces
        /// _client rather than changing it, and is the only place where the JSON serializer
        /// settings are applied to the client.
        /// </summary>
        private async Task SetupClientAsync()
        {
            var jsonSerializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                DefaultValueHandling = DefaultValueHandling.Include,
                TypeNameHandling = TypeNameHandling.None,
                NullValueHandling = NullValueHandling.Ignore,
                Formatting = Formatting.None,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
            };

            _client = new RestClient(BaseUrl);
            _client.UseNewtonsoftJson(jsonSerializerSettings);
            _client.ThrowOnAnyError = false;
            // Errors in transport and status come back as response values, but a body that cannot
            // be turned into T throws. This reaches Get's caller because Get has no try/catch.
            _client.ThrowOnDeserializationError = true;
            _client.Timeout = Timeout;
            _client.CookieContainer = await SetupCookieContainer().ConfigureAwait(false);
        }

        /// <summary>
        /// With no stored cookie, the container is returned empty and BaseUrl is not parsed.
        /// </summary>
        private async Task<CookieContainer> SetupCookieContainer()
        {
            var cookieContainer = new CookieContainer();
            string cookieStr = await _secureStorage.GetAsync(_cookieKey).ConfigureAwait(false);
            if (!string.IsNullOrEmpty(cookieStr))
            {
                // The cookie is scoped to the scheme, host and port of BaseUrl with no path, so it
                // is sent with every request to that host.
                var uri = new Uri(new Uri(BaseUrl).GetLeftPart(UriPartial.Authority));
                cookieContainer.SetCookies(uri, _cookieKey + "=" + cookieStr);
            }
            return cookieContainer;
        }

        /// <summary>
        /// Collects the request and response details into one event payload. Values such as
        /// ErrorMessage or the exception message may be null.
        /// </summary>
        private void TrackFailure(IRestResponse response, bool isOffline)
        {
            var endpoint = GetEndpoint(response.Request.Resource);

            var errorData = new Dictionary<string, string>()
            {
                { "BaseUrl", BaseUrl },
                { "Path", response.Request.Resource },
                { "Endpoint", endpoint },
                { "Method", response.Request.Method.ToString() },
                { "ResponseStatus", response.ResponseStatus.ToString() },
                { "StatusMessage", response.StatusCode.ToString() },
                { "StatusDescription", response.StatusDescription },
                { "ErrorMessage", response.ErrorMessage },
                { "ExceptionMessage", response.ErrorException?.Message },
                { "IsOffline", isOffline.ToString() }
            };

            TrackFailure(endpoint, errorData, isOffline);
        }

        /// <summary>
        /// Sends the analytics event and also logs an error. The logged exception is created only
        /// to carry the message and is never thrown.
        /// </summary>
        private void TrackFailure(string endpoint, Dictionary<string, string> errorData, bool isOffline)
        {
            _eventTrackerService.SendEvent(AnalyticsEventType.ApiCallFailure, errorData);
            _logger.Error("An api call failed", new Exception($"An api call to {endpoint} failed while {(isOffline ? "offline" : "online")}"));
        }

        /// <summary>
        /// Like TrackFailure, but for thrown exceptions. The original exception is kept as the
        /// inner exception of the logged one.
        /// </summary>
        private void TrackException(string path, HttpMethod method, Exception exception, bool isOffline)
        {
            var endpoint = GetEndpoint(path);

            var errorData = new Dictionary<string, string>()
            {
                { "BaseUrl", BaseUrl },
                { "Path", path },
                { "Endpoint", endpoint },
                { "Method", method.Method },
                { "ExceptionMessage", exception.Message },
                { "InnerExceptionMessage", exception.InnerException?.Message },
                { "IsOffline", isOffline.ToString() }
            };

            _eventTrackerService.SendEvent(AnalyticsEventType.ApiCallExceptionThrown, errorData);
            _logger.Error("An exception occurred while making an api call", new Exception($"An exception occurred while making an api call to {endpoint} while {(isOffline ? "offline" : "online")}. See innner exception for more details.", exception));
        }

        /// <summary>
        /// Shortens a request path for grouping in tracking, by keeping at most four segments after
        /// "api/v", three after "api/" and two otherwise. For example, "api/Notes/12/Attachments"
        /// gives "api/Notes/12", and "Register/Login" stays as it is. A null path throws inside the
        /// try, and an empty string is returned.
        /// </summary>
        private string GetEndpoint(string fullPath)
        {
            var result = string.Empty;

            try
            {
                var take = fullPath.StartsWith("api/v") ? 4 : fullPath.StartsWith("api/") ? 3 : 2;

                var parts = new List<string>(fullPath.Split('/'));

                if (parts.Count > take)
                {
                    parts = parts.Take(take).ToList();
                }

                result = string.Join("/", parts);
            }
            catch
            {
                // Safely ignore
            }

            return result;
        }

        #endregion

    }
}
