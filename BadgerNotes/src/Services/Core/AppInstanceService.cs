/*
 * Keeps app-instance state in the local configuration table: it creates and reads the instance id,
 * the device id and the identity provider type, and it stores the chosen server code under
 * SERVER_CODE. At startup, SetEnvironmentFromBuildConfigAsync reads an embedded server code and
 * adjusts its country prefix from the device time zone. SetEnvironmentAsync then stores that code
 * and initialises the HTTP service with the matching base URL from Environments. After that, the
 * Is*Environment checks, GetEnvironmentAsync and GetEnvironmentCountry read the stored code back.
 * LastRefreshedUtc is a public per-service timestamp map that limits how often API refreshes run,
 * including the minimum-version check behind ForceUpgradeRequired.
 */
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Enums;
using BadgerNotes.Helpers;
using BadgerNotes.Models.Attributes;
using BadgerNotes.Resources;
using BadgerNotes.Services.Core.Interfaces;
using Priderel.PatientPortal.ServiceModels.Core.App;
using Priderel.PatientPortal.ServiceModels.Helpers;
using Priderel.PatientPortal.ServiceModels.IdentityProviders;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using BadgerNotes.Models.CareRecord;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.PatientPortal.ServiceModels.App;

namespace BadgerNotes.Services.Core
{
    public class AppInstanceService : IAppInstanceService
    {
        /// <summary>
        /// This is both a key in Environments and the server code chosen when the build config
        /// can't be read or gives an unknown code; IsUKLiveEnvironmentAsync also compares against
        /// it.
        /// </summary>
        private const string FallbackServerCode = "UKLIVE";

        private readonly IConfigurationRepository _configurationRepository;
        private readonly IHttpService _httpService;
        private readonly IAuthService _authService;
        private readonly IDeviceInfo _deviceInfo;
        private readonly ILogger _logger;
        private readonly IPreferences _preferences;
        /// <summary>
        /// Lets one caller at a time into GetDeviceHumanReadableId, so concurrent first calls can't
        /// each insert their own device id.
        /// </summary>
        private readonly SemaphoreSlim _humanReadableSemaphoreSlim = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Cached copy of the stored device id. EndInstance or a read error clears it, so the next
        /// call reads the configuration table again.
        /// </summary>
        private string _deviceHumanReadableId;
        /// <summary>
        /// Used until a successful AppVersion response replaces it. It is held in memory only, so
        /// each new instance of the service starts from this value again.
        /// </summary>
        private string _minimumSupportedAppVersion = "54.0";

        public AppInstanceService(IConfigurationRepository configurationRepository, IHttpService httpService, IAuthService authService, IDeviceInfo deviceInfo, ILoggerService loggerService, IPreferences preferences)
        {
            _configurationRepository = configurationRepository;
            _httpService = httpService;
            _authService = authService;
            _deviceInfo = deviceInfo;
            _preferences = preferences;

            // Maps each known server code to the base URL passed to IHttpService.Initialise.
            // SetEnvironmentAsync accepts only codes present here, and GetEnvironmentAsync
            // requires the stored code to be one of them.
            Environments = new Dictionary<string, string>
            {
                {"UKDEVQA-WAF", "https://dev-waf.example/uk/app/"},
                {"UKDEVQA", "https://globaldev.example/uk/app/"},
                {"UKDEVQA-AUTOMATION", "https://globaldev.example/uk/app/" },
                {"NZDEVQA", "https://globaldev.example/nz/app/"},
                {"UKUAT", "https://qa.example/"},
                {"UKTRAINING", "https://training.example/training/app/"},
                {FallbackServerCode, "https://www.live-uk.example/"},
                {"NZTEST", "https://nztest.example/test/app/"},
                {"NZLIVE", "https://www.live-nz.example/"},
                {"NZTRAINING", "https://nztrain.example/"},
                {"UKDEVLOCAL", "http://127.0.0.1:5080/"}
            };

            _logger = loggerService.GetLogger(nameof(AppInstanceService));
        }

        /// <summary>
        /// Example: version 1.2.3 with build string 456 gives "1.2.3 (456)".
        /// </summary>
        public string VersionInformation => $"{AppInfo.Version} ({AppInfo.BuildString})";

        /// <summary>
        /// Update LastRefreshedUtc dictionary when a service refreshes data from the API
        /// </summary>
        public virtual ConcurrentDictionary<string, DateTime> LastRefreshedUtc { get; set; } = new ConcurrentDictionary<string, DateTime>();

        public int NumberOfBabyTimelines { get; set; }

        public async Task CheckAndCreateAppInstanceIdAsync()
        {
            //NOTE: MobileUser from MobileUserRepository relies on this key in the CONFIGURATION table being null, so GetConfigurationAsync
            //Other methods might prefer a GetConfigurationRowAsync so they can continue calling without having to check for the result being null
            var appInstanceIdFromDb = await _configurationRepository.GetConfigurationAsync("APP_INSTANCE_ID").ConfigureAwait(false);

            // The id is generated only when the row is absent, so an existing id is never
            // replaced; GetAppInstanceIdAsync reads it back as a Guid.
            if (appInstanceIdFromDb == null)
            {
                await _configurationRepository.InsertConfigurationAsync("APP_INSTANCE_ID", Guid.NewGuid().ToString());
            }
        }

        public async Task<IdentityProviderType> GetIdentityProviderTypeAsync()
        {
            // Falls back to Standard when no row is stored yet.
            var idpTypeIdFromDb = await _configurationRepository.GetOrDefaultConfigurationAsync("IDENTITY_PROVIDER_TYPE", IdentityProviderType.Standard.ToString());

            // The TryParse result is ignored, so a stored value that can't be parsed yields the
            // enum's default value instead of an exception.
            Enum.TryParse<IdentityProviderType>(idpTypeIdFromDb.Value, out var identityProviderType);

            return identityProviderType;
        }

        public async Task<Guid> GetAppInstanceIdAsync()
        {
            return await _configurationRepository.GetGuidConfigurationItemAsync("APP_INSTANCE_ID");
        }

        public async Task<bool> IsUKLiveEnvironmentAsync()
        {
            // This is an exact comparison, so an NZ code or a null stored code gives false.
            return await GetStoredServerCodeAsync() == FallbackServerCode;
        }

        public async Task<bool> IsDevEnvironmentAsync()
        {
            // Assumes a server code has been stored, because StartsWith on a null value throws. It
            // matches every DEV key in Environments, including UKDEVQA-AUTOMATION and UKDEVLOCAL.
            var serverCode = await GetStoredServerCodeAsync();

            return serverCode.StartsWith("UKDEV") || serverCode.StartsWith("NZDEV");
        }

        public async Task<bool> IsTestEnvironmentAsync()
        {
            var serverCode = await GetStoredServerCodeAsync();

            // These are prefix checks, so UKUAT and NZTEST count as test while training and live
            // codes do not.
            return serverCode.StartsWith("UKUAT") || serverCode.StartsWith("NZTEST");
        }

        public async Task<bool> IsUkDevEnvironmentForTestAutomationAsync()
        {
            var serverCode = await GetStoredServerCodeAsync();

            // This is an exact match, so it is narrower than IsDevEnvironmentAsync, which is also
            // true for this code.
            return serverCode.Equals("UKDEVQA-AUTOMATION");
        }

        public async Task<string> GetStoredServerCodeAsync()
        {
            // Returns null when SERVER_CODE has never been stored.
            return (await _configurationRepository.GetConfigurationAsync("SERVER_CODE"))?.Value;
        }

        public async Task SetEnvironmentAsync(string serverCode)
        {
            serverCode = serverCode.Trim(); // trailing spaces in the key value pairs can cause problems

            // An unknown code is silently ignored: nothing is stored and the HTTP service keeps
            // its current base URL.
            if (Environments.ContainsKey(serverCode))
            {
                // The code is stored before the HTTP service is initialised, so the stored value
                // already reflects the new environment when Initialise runs.
                await SetStoredServerCodeAsync(serverCode).ConfigureAwait(false);
                await _httpService.Initialise(Environments[serverCode]).ConfigureAwait(false);
            }
        }

        public async Task<string> GetEnvironmentAsync()
        {
            // The dictionary indexer throws if the stored code is null or not a known key, so call
            // this only after an environment has been set.
            return Environments[await GetStoredServerCodeAsync()];
        }

        public async Task SetEnvironmentFromBuildConfigAsync()
        {
            // Example: an embedded "UKTRAINING" on a device in a New Zealand time zone becomes
            // "NZTRAINING", which is a known key. "UKUAT" would become "NZUAT", which is not a
            // key, so the fallback is used.
            var environment = await GetEnvironmentFromBuildConfigAsync();

            if (Environments.ContainsKey(environment))
            {
                await SetEnvironmentAsync(environment).ConfigureAwait(false);
            }
            else
            {
                // The fallback is the UK live code whatever the device's country.
                await SetEnvironmentAsync(FallbackServerCode).ConfigureAwait(false);
            }
        }

        public async Task<string> GetEnvironmentFromBuildConfigAsync()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var resourceName = "BadgerNotes.ServerCode.txt"; // PATH MUST START WITH THE APP NAME
            // Stays UK unless the device's time zone is one of the two IANA New Zealand ids
            // checked below.
            var countryCode = "UK";

            var localTimeZone = TimeZoneInfo.Local;
            if (localTimeZone.Id == "Pacific/Auckland" || localTimeZone.Id == "Pacific/Chatham")
            {
                countryCode = "NZ";
            }

            try
            {
                // If the resource is absent, GetManifestResourceStream returns null and the
                // StreamReader constructor throws. The catch then uses the fallback adjusted for
                // country, so an NZ device gets NZLIVE.
                using (var stream = assembly.GetManifestResourceStream(resourceName))
                using (var reader = new StreamReader(stream))
                {
                    // Trim strips trailing newlines or spaces from the resource text so the code
                    // can match an Environments key.
                    var serverCode = (await reader.ReadToEndAsync().ConfigureAwait(false)).Trim();

                    return SetCountryOnServerCode(serverCode, countryCode);
                }
            }
            catch (Exception e)
            {
                _logger.Error("Build config environment could not be read.", e);

                return SetCountryOnServerCode(FallbackServerCode, countryCode);
            }
        }

        public async Task<string> GetDeviceHumanReadableId()
        {
            await _humanReadableSemaphoreSlim.WaitAsync();
            try
            {
                // Only the first call after startup or after EndInstance touches the database;
                // later calls return the cached field.
                if (string.IsNullOrEmpty(_deviceHumanReadableId))
                {
                    // The row is inserted only when absent, so an id generated once is kept for
                    // later sessions. The value is then read back from the table rather than taken
                    // from the generator.
                    if (!await _configurationRepository.HasConfigurationAsync("DEVICE_HUMAN_READABLE_DEVICE_ID").ConfigureAwait(false))
                    {
                        await _configurationRepository.InsertConfigurationAsync("DEVICE_HUMAN_READABLE_DEVICE_ID", HumanReadableDeviceIdHelper.GenerateHumanReadableDeviceId());
                    }

                    var configurationRow = await _configurationRepository.GetConfigurationAsync("DEVICE_HUMAN_READABLE_DEVICE_ID").ConfigureAwait(false);
                    _deviceHumanReadableId = configurationRow?.Value;
                }
            }
            catch (Exception e)
            {
                // On failure the cache is cleared and the caller gets null; the next call tries
                // again.
                _deviceHumanReadableId = null;
                _logger.Error("Human readable device id could not bet read.", e);
            }
            finally
            {
                // Releasing in finally means an exception can't leave the semaphore held and block
                // every later caller.
                _humanReadableSemaphoreSlim.Release();
            }

            return _deviceHumanReadableId;
        }

        public async Task<bool> ForceUpgradeRequired()
        {
            // Example: minimum "54.0" against app version 53.9 gives 54 > 53, so the result is
            // true. Against 54.1 the majors are equal and 0 > 1 is false, so the result is false.
            // Only the major and minor parts are compared.
            var minimumSupportedAppVersion = await GetMinimumSupportedAppVersionAsync();

            var minimumAppVersionArray = minimumSupportedAppVersion.Split('.');

            // A part that fails to parse becomes 0, which lowers the required version instead of
            // throwing.
            int.TryParse(minimumAppVersionArray[0], out var minimumAppMajorVersion);
            int.TryParse(minimumAppVersionArray[1], out var minimumAppMinorVersion);

            if (minimumAppMajorVersion > AppInfo.Version.Major ||
                (minimumAppMajorVersion == AppInfo.Version.Major && minimumAppMinorVersion > AppInfo.Version.Minor))
            {
                return true;
            }

            return false;
        }

        public string GetAppEntryPointPage()
        {
            // Outcomes: with no PIN set the app goes to WelcomePage. With a PIN set it goes to
            // EnterPinPage, or to NhsLoginPage when RequiresReauthentication is also set. Both
            // flags default to false when absent.
            var navigateToPin = _preferences.Get("IsPinSetup", false);
            var entryPage = navigateToPin ? "/EnterPinPage" : "/NavigationPage/WelcomePage";

            if (navigateToPin)
            {
                var requiresReauthentication = _preferences.Get("RequiresReauthentication", false);
                if (requiresReauthentication)
                {
                    entryPage = "/NhsLoginPage";
                }
            }

            return entryPage;
        }

        private string SetCountryOnServerCode(string serverCode, string countryCode)
        {
            // Example: "UKDEVQA" is returned unchanged for either country.
            if (serverCode.Contains("DEV"))
            {
                return serverCode; // Development servers are not country specific. Always return server code as is
            }

            // Replaces the first two characters with the country code, so "UKLIVE" becomes
            // "NZLIVE" for NZ and stays "UKLIVE" for UK. The result need not be a key of
            // Environments; SetEnvironmentFromBuildConfigAsync checks that.
            if (countryCode.StartsWith("UK") || countryCode.StartsWith("NZ"))
            {
                var location = serverCode.Substring(2);
                location = $"{countryCode}{location}";

                return location;
            }

            return serverCode;
        }

        private async Task<string> GetMinimumSupportedAppVersionAsync()
        {
            // Refreshes at most about once a minute. With no timestamp yet,
            // MinutesSinceLastRefresh measures from the default DateTime, so the first call always
            // refreshes.
            if (MinutesSinceLastRefresh("AppVersionInfo") > 1)
            {
                // Any platform other than Android is reported as iOS.
                var platform = _deviceInfo.Platform == DevicePlatform.Android ? MobileAppHelpers.Platform.Android : MobileAppHelpers.Platform.iOS;

                // The timestamp is set before the request, so a failed or throwing request still
                // holds off further attempts until the interval passes.
                LastRefreshedUtc["AppVersionInfo"] = DateTime.UtcNow;

                var appVersionInfo = await _httpService.Post<AppVersionInfo>($"api/AppApi/AppVersion/{platform}", new Dictionary<string, string>(), CancellationToken.None).ConfigureAwait(false);

                // On failure or a null version, the value already held is kept.
                if (appVersionInfo.Success)
                {
                    if (appVersionInfo.Value?.MinimumSupportedAppVersion != null)
                    {
                        _minimumSupportedAppVersion = appVersionInfo.Value?.MinimumSupportedAppVersion;
                    }
                }
            }


            return _minimumSupportedAppVersion;
        }

        private async Task SetStoredServerCodeAsync(string serverCode)
        {
            await _configurationRepository.UpdateConfigurationAsync("SERVER_CODE", serverCode).ConfigureAwait(false);
        }

        /// <summary>
        /// This end point cannot be called on startup because in Dev authentication requires to and from calls with the API. This API's first call will be from the splash.
        /// So we need a method to call on demand when app is ready to continue startup.
        /// </summary>
        /// <returns></returns>
        public async Task<AppInitOutputModel> GetAppInitModelAsync()
        {
            // Uses the locally stored user's Id and SelectedEntityId, so a current user must exist
            // before this is called.
            var user = await _authService.GetCurrentUserCredentials().ConfigureAwait(false);

            Guid.TryParse(user.Id, out var userId);

            var input = new AppInitInputModel(userId, _deviceInfo.Platform == DevicePlatform.Android ? MobileAppHelpers.Platform.Android : MobileAppHelpers.Platform.iOS, MobileAppHelpers.PatientPortalApplication.BadgerNotes);

            //Don't get offline stored values in this call. All other handlers depend values from here. This is our interface to decide if user can use the app or not
            var appInitResult = await _httpService.Post<AppInitOutputModel>($"api/AppApi/AppInit/{user.SelectedEntityId}/{userId}", input,  CancellationToken.None, false).ConfigureAwait(false);

            // Callers must treat null as the app-init check not succeeding, since every
            // unsuccessful result maps to null.
            return appInitResult.Success ? appInitResult.Value : null;
        }

        public void EndInstance()
        {
            // Only the cached device id is cleared. The stored row remains, so the next
            // GetDeviceHumanReadableId call reloads the same id.
            _deviceHumanReadableId = null;
        }

        public void ClearLastRefreshDictionary()
        {
            // After clearing, every MinutesSinceLastRefresh call reports a very large interval, so
            // each service refreshes at its next check.
            LastRefreshedUtc.Clear();
        }

        public double MinutesSinceLastRefresh(string serviceName)
        {
            // A missing key leaves lastRefreshTime at default(DateTime), which gives a very large
            // minute count and forces a refresh. Both sides of the subtraction are UTC.
            LastRefreshedUtc.TryGetValue(serviceName, out var lastRefreshTime);

            return (DateTime.UtcNow - lastRefreshTime).TotalMinutes;
        }

        [LocalCache]
        public Dictionary<string, string> Environments { get; set; }

        [LocalCache]
        public string PushNotificationDeviceHandleId { get; set; }

        public CareRecordType DefaultCareRecordType { get; set; }

        public async Task<EnvironmentCountry> GetEnvironmentCountry()
        {
            var serverCode = await GetStoredServerCodeAsync().ConfigureAwait(false);

            // Every code not starting with NZ maps to UK, including dev codes; a null stored code
            // throws.
            return serverCode.StartsWith("NZ") ? EnvironmentCountry.NZ : EnvironmentCountry.UK;
        }
    }
}
