/*
 * Ends a signed-in session by stopping idle tracking, wiping the stored user, deleting two
 * configuration entries, logging the logout, ending the app instance, deleting saved videos and
 * clearing PIN-related preferences and the stored username. All of it runs in one try block. If
 * any step throws, the steps after it are skipped, only the IsPinSetup preference is removed and
 * the exception is logged.
 */
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Helpers;
using BadgerNotes.Services.Interfaces;
using Priderel.Shared.Mobile.Framework.EventTracker.Enums;
using Priderel.Shared.Mobile.Framework.EventTracker;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;
using Priderel.PatientPortal.ServiceModels.Log;

namespace BadgerNotes.Services
{
    public class LogOutService : ILogOutService
    {
        private readonly ILogService _logService;
        private readonly IAuthService _authService;
        private readonly IConfigurationRepository _configurationRepository;
        private readonly IPreferences _preferences;
        private readonly ISecureStorage _secureStorage;
        private readonly IAppInstanceService _appInstanceService;
        private readonly IEventTrackerService _eventTrackerService;
        private readonly IVideoService _videoService;
        private readonly IIdleActivityService _idleActivityService;

        public LogOutService(
            IAuthService authService,
            IConfigurationRepository configurationRepository,
            IAppInstanceService appInstanceService,
            ISecureStorage secureStorage,
            IPreferences preferences,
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
                // Idle tracking is ended first, so the idle timer cannot raise a second timeout
                // while logout is running.
                _idleActivityService.EndTrackSession();

                // The user's ids are captured here because LogOut below deletes the stored user
                // data they come from.
                var mobileUser = await _authService.GetCurrentUserCredentials().ConfigureAwait(false);
                var selectedEntityId = mobileUser.SelectedEntityId;
                // Falls back to Guid.Empty when the stored Id is not a valid GUID.
                var userId = Guid.TryParse(mobileUser!.Id, out Guid val) ? val : Guid.Empty;

                await _authService.LogOut().ConfigureAwait(false);
                // Only these two named configuration entries are deleted.
                await _configurationRepository.DeleteAllConfigurationAsync(new List<string?>
                {
                    "SERVER_CODE",
                    "APP_INSTANCE_ID"
                }).ConfigureAwait(false);

                // Uses the entity and user ids captured before the data was wiped.
                await _logService.LogActivityAsync(ActivityType.UserLogout, null, true, selectedEntityId, userId).ConfigureAwait(false);
                _eventTrackerService.SendEvent(ActivityType.UserLogout.ToString());
                _appInstanceService.EndInstance();
                _videoService.DeleteVideosFolder();

                // These preference keys and the secure-storage username are removed only after
                // every earlier step succeeds.
                _preferences.Remove("IsPinSetup");
                _preferences.Remove("IsLockedOut");
                _preferences.Remove("IsOnPinPage");
                _secureStorage.Remove("username");
            }
            catch (Exception ex)
            {
                // On failure the PIN setup flag is still cleared, but the other keys stay in
                // place.
                _preferences.Remove("IsPinSetup");
                await _logService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(), ex).ConfigureAwait(false);
            }
        }
    }
}
