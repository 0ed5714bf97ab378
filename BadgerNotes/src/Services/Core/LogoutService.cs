using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Helpers;
using BadgerNotes.Models;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using Priderel.PatientPortal.ServiceModels.Log;
using Priderel.Shared.Mobile.Framework.EventTracker;

namespace BadgerNotes.Services.Core
{
    /// <summary>
    /// The LogOutService class manages the process of ending a user session in the application. 
    /// It is responsible for securely clearing user credentials by removing stored authentication tokens from secure storage and preferences, 
    /// clearing configuration settings such as the server code and app instance ID, and removing PIN setup information. 
    /// By securely erasing these critical pieces of data, the LogOutService ensures that the user's authentication state is fully removed, preventing unauthorized access when the application is accessed again
    /// </summary>
    public class LogOutService : ILogOutService
    {
        private readonly ILogService _logService;
        private readonly IAuthService _authService;
        private readonly IConfigurationRepository _configurationRepository;
        private readonly Microsoft.Maui.Storage.IPreferences _preferences;
        private readonly Microsoft.Maui.Storage.ISecureStorage _secureStorage;
        private readonly IAppInstanceService _appInstanceService;
        private readonly IEventTrackerService _eventTrackerService;
        private readonly IVideoService _videoService;
        private readonly IIdleActivityService _idleActivityService;

        public LogOutService(IAuthService authService,
            IConfigurationRepository configurationRepository,
            IAppInstanceService appInstanceService,
            Microsoft.Maui.Storage.ISecureStorage secureStorage,
            Microsoft.Maui.Storage.IPreferences preferences,
            ILogService logService,
            IEventTrackerService eventTrackerService,
            IVideoService videoService,
            IIdleActivityService idleActivityService)
        {
            _authService = authService;
            _configurationRepository = configurationRepository;
            _appInstanceService = appInstanceService;
            _secureStorage = secureStorage;
            _preferences = preferences;
            _logService = logService;
            _eventTrackerService = eventTrackerService;
            _videoService = videoService;
            _idleActivityService = idleActivityService;
        }

        public async Task EndSession()
        {
            try
            {
                // Idle tracking ends first so a timeout cannot publish while logout is in
                // progress.
                _idleActivityService.EndTrackSession();
                // Credentials are read before LogOut, which clears them, so the entity and user id
                // can still go into the logout activity record.
                var userInfo = await _authService.GetCurrentUserCredentials().ConfigureAwait(false);
                var selectedEntityId = userInfo.SelectedEntityId;
                // If the id is not a GUID, userId is Guid.Empty and the activity is logged with
                // it.
                Guid.TryParse(userInfo.Id, out var userId);

                await _authService.LogOut().ConfigureAwait(false);
                // Only these two configuration keys are deleted; the configuration repository
                // decides what this call does with the rest.
                await _configurationRepository.DeleteAllConfigurationAsync(new List<string>
                {
                    "SERVER_CODE",
                    "APP_INSTANCE_ID"
                }).ConfigureAwait(false);

                // Logged after LogOut and the configuration clear, so the record is written even
                // though the session is already gone.
                await _logService.LogActivityAsync(ActivityType.AppLogout, syncLogs: true, selectedEntityId: selectedEntityId, userIdOverride: userId).ConfigureAwait(false);
                _eventTrackerService.SendEvent(ActivityType.AppLogout.ToString());

                _appInstanceService.ClearLastRefreshDictionary();
                _appInstanceService.EndInstance();
                _videoService.DeleteVideosFolder();

                // These flags are cleared last, so a failure in an earlier step leaves them in
                // place, apart from IsPinSetup, which the catch also removes.
                _preferences.Remove("IsPinSetup");
                _preferences.Remove("IsLockedOut");
                _preferences.Remove("IsInBackground");
                _preferences.Remove("IsOnPinPage");
                _preferences.Remove(SettingsKeys.RequiresReauthentication);
                _secureStorage.Remove("username");

            }
            catch (Exception ex)
            {
                // If ending the session fails part way, IsPinSetup is still removed
                // and the exception is logged.
                _preferences.Remove("IsPinSetup");

                // Exceptions are logged and not rethrown, so callers cannot tell whether logout
                // finished.
                await _logService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(nameof(EndSession)), ex).ConfigureAwait(false);
            }
        }

    }
}
