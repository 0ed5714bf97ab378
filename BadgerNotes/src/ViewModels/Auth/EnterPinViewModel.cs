/*
 * Checks a typed PIN against the passcode in the current user's stored credentials and enforces
 * timed lockouts after repeated wrong attempts. The lockout state lives in preferences
 * (IsLockedOut, Lockout, LockoutStart), so it outlives this view model. IsMatchAsync and
 * HasRemainingTime read that state, StartTimerFor sets it, and TimerElapsed clears it. On a match,
 * GoNext refreshes the session and roles when online, then builds navigation parameters from the
 * selected entity's care record type. It may redirect to the privacy notice or the demographic
 * drift check before going to the role's route. A popup instance with no internet simply goes
 * back.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Networking;
using Prism.Commands;
using Prism.Navigation;
using BadgerNotes.Helpers;
using BadgerNotes.Models;
using BadgerNotes.Models.Navigation;
using BadgerNotes.Models.Auth;
using Priderel.Shared.Mobile.Framework.Mvvm;
using BadgerNotes.Services.Core.Interfaces;
using Priderel.Shared.Mobile.Framework.EventTracker;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Helpers;
using Priderel.Shared.Mobile.Framework.EventTracker.Enums;
using Priderel.Shared.Mobile.Framework.Logging;
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Services.Interfaces;

namespace BadgerNotes.ViewModels.Auth
{
    public class EnterPinViewModel : AppBaseViewModel
    {
        private readonly IKeyboardHelper _keyboardHelper;
        private readonly IMembershipService _membershipService;
        private readonly IAppInstanceService _appInstanceService;
        private readonly IPreferencesService _preferencesService;
        private readonly IHospitalContactsService _hospitalContactsService;
        private readonly IIdleActivityService _idleActivityService;
        private readonly IEventTrackerService _eventTrackerService;
        private readonly ILogOutService _logoutService;

        /// <summary>
        /// Only checks that the PIN is not blank; the six-character minimum is enforced later by
        /// IsValid, so a short PIN still enables the command but then shows PinNotValid.
        /// </summary>
        public bool NextEnabled => !string.IsNullOrWhiteSpace(Pin);

        public bool HasErrorText => !string.IsNullOrWhiteSpace(ErrorText);

        public DelegateCommand NextCommand { get; }

        public DelegateCommand LogoutCommand { get; }

        private string _pin = string.Empty;
        public string Pin
        {
            get => _pin;
            // Clearing ErrorText first means any edit hides the previous message, including a
            // lockout message. Raising NextEnabled lets NextCommand re-evaluate through
            // ObservesProperty.
            set
            {
                ErrorText = string.Empty;

                SetProperty(ref _pin, value);

                RaisePropertyChanged(nameof(NextEnabled));
            }
        }

        private string _errorText = string.Empty;
        public string ErrorText
        {
            get => _errorText;
            set
            {
                // HasErrorText is raised only when the text actually changed, because SetProperty
                // returns false for an equal value.
                if (SetProperty(ref _errorText, value))
                {
                    RaisePropertyChanged(nameof(HasErrorText));
                }
            }
        }

        /// <summary>
        /// Held in memory only, so a new instance starts counting from zero, while the lockout
        /// flags themselves are persisted.
        /// </summary>
        private int _incorrectAttemptsCounter;
        private bool _isLocked;
        private bool _isPopup;
        private System.Timers.Timer _timer;

        public EnterPinViewModel(IBaseServiceContainer baseServiceContainer, 
            ILogService logService,
            IAuthService authService, 
            IKeyboardHelper keyboardHelper,
            IMembershipService membershipService, 
            IAppInstanceService appInstanceService, 
            IPreferencesService preferencesService,
            IHospitalContactsService hospitalContactsService,
            IIdleActivityService idleActivityService,
            IEventTrackerService eventTrackerService,
            ILogOutService logOutService,
            IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
        {
            _keyboardHelper = keyboardHelper;
            _membershipService = membershipService;
            _appInstanceService = appInstanceService;
            _preferencesService = preferencesService;
            _hospitalContactsService = hospitalContactsService;
            _idleActivityService = idleActivityService;
            _eventTrackerService = eventTrackerService;
            _logoutService = logOutService;

            _incorrectAttemptsCounter = 0;
            _isLocked = false;

            // GoNext runs through InvokeAsync, and the command is enabled only while both
            // NextEnabled and CanExecute are true; both are observed so the button state follows
            // them.
            NextCommand = new DelegateCommand(async () => await InvokeAsync(async () => await GoNext()),
                                              () => NextEnabled && CanExecute
                                              ).ObservesProperty(() => NextEnabled).ObservesProperty(() => CanExecute);

            // Despite the name, this opens the forgot-PIN popup rather than ending the session;
            // see LogoutAsync.
            LogoutCommand = new DelegateCommand(async () => await LogoutAsync()).ObservesCanExecute(() => CanExecute);
        }

        public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("isPopup"))
            {
                // The value is unboxed directly, so a non-bool value under this key throws
                // InvalidCastException.
                _isPopup = (bool)parameters["isPopup"];
            }
            
            // The flag is set on both navigation callbacks and cleared again in OnNavigatedFrom.
            PreferencesService.Set(SettingsKeys.IsOnPinPage, true);

            await base.OnNavigatedToNewAsync(parameters);
        }

        public override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            PreferencesService.Set(SettingsKeys.IsOnPinPage, true);

            // When the page is shown again with privacyAccepted set to true, the entity id and
            // care record type are rebuilt here. This is needed because the privacy-notice branch
            // of GoNext replaced them.
            if (parameters.ContainsKey("privacyAccepted") && (bool)parameters["privacyAccepted"])
            {
                var user = await AuthService.GetCurrentUserCredentials().ConfigureAwait(false);

                var careRecordType = await _membershipService.GetRoleEntityTypeAsync(user.SelectedEntityId).ConfigureAwait(false);

                var route = await _membershipService.GetRoleNavigationRouteAsync(user.SelectedEntityId).ConfigureAwait(false);

                var navParams = new NavigationParameters();

                if (!Equals(user, null))
                {
                    navParams.Add(NavigationParams.SelectedEntityId, 
                        user.SelectedEntityId);

                    navParams.Add(NavigationParams.CareRecordType, 
                        careRecordType);

                    if (careRecordType == CareRecordType.BabyDiary)
                    {
                        bool hasBabyCareRecordReportsAccess = await _membershipService.HasBabyCareRecordReportsAccessAsync(user.SelectedEntityId).ConfigureAwait(false);

                        navParams.Add(NavigationParams.HasBabyCareRecordReportsAccess,
                            hasBabyCareRecordReportsAccess);
                    }
                }

                // The earlier awaits use ConfigureAwait(false) and may resume off the UI thread,
                // so navigation is posted to the main thread.
                DeviceService.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.NavigateAsync(route, navParams);
                });
            }

            await base.OnNavigatedToAsync(parameters);
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            BaseServiceContainer.SettingsService.Set(SettingsKeys.IsOnPinPage, false);

            base.OnNavigatedFrom(parameters);
        }

        public override void Destroy()
        {
            // Stopping the timer and detaching the handler keeps TimerElapsed from touching
            // preferences after the view model is torn down.
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Elapsed -= TimerElapsed;
                _timer = null;
            }

            base.Destroy();
        }

        internal async Task GoNext()
        {
            // A PIN that trims to fewer than six characters stops here with PinNotValid shown, and
            // no attempt is counted.
            if (!IsValid()) return;

            if (await IsMatchAsync())
            {
                _keyboardHelper.HideKeyboard();
                Busy = true;

                // An offline popup unlock returns to the page underneath without refreshing the
                // session. Idle tracking starts only if a PIN has been set up.
                if (_isPopup && ConnectivityService.NetworkAccess != NetworkAccess.Internet)
                {
                    if (PreferencesService.Get(SettingsKeys.IsPinSetup, false))
                    {
                        await _idleActivityService.StartTrackSessionAsync();
                    }
                    await Navigation.GoBackAsync();
                }
                else
                {
                    var useModalNavigation = false;
                    // The default result has Success false, so when offline the privacy and drift
                    // checks below are skipped and cached credentials are used.
                    var refreshSessionResult = new RefreshSessionResult(false, false, null);
                    var navParams = new NavigationParameters();

                    if (ConnectivityService.NetworkAccess == NetworkAccess.Internet)
                    {
                        refreshSessionResult = await AuthService.RefreshSession(GetCurrentCancellationToken()).ConfigureAwait(false); 
                        
                        // A failed refresh leaves the user on this page. Busy must be cleared here
                        // because the return skips the reset at the end.
                        if (!refreshSessionResult.Success)
                        {
                            Busy = false;
                            return;
                        }
                        
                        // Roles are refreshed before the entity type and route are read, so both
                        // reflect the refreshed membership.
                        await _membershipService.UpdateUserRolesAsync(GetCurrentCancellationToken());
                    }

                    var user = await AuthService.GetCurrentUserCredentials().ConfigureAwait(false);

                    var careRecordType = await _membershipService.GetRoleEntityTypeAsync(user.SelectedEntityId).ConfigureAwait(false);

                    navParams = new NavigationParameters
                    {
                        {NavigationParams.SelectedEntityId, user.SelectedEntityId},
                        {NavigationParams.CareRecordType, careRecordType}
                    };

                    // A baby diary's tabs read its reports access from the route, as after the privacy notice.
                    if (careRecordType == CareRecordType.BabyDiary)
                    {
                        navParams.Add(NavigationParams.HasBabyCareRecordReportsAccess,
                            await _membershipService.HasBabyCareRecordReportsAccessAsync(user.SelectedEntityId).ConfigureAwait(false));
                    }

                    // Care location preferences are fetched only when open records exist and a
                    // real entity is selected.
                    if ((await _membershipService.HasOpenRecords()) && user.SelectedEntityId != Guid.Empty)
                    {
                        await GetCareLocationPreferencesAsync(user.SelectedEntityId, careRecordType).ConfigureAwait(false);
                    }

                    var route = await _membershipService.GetRoleNavigationRouteAsync(user.SelectedEntityId).ConfigureAwait(false);

                    // The privacy check needs both a connection and a successful refresh. Any
                    // exception is logged and the role route is kept.
                    if (ConnectivityService.NetworkAccess == NetworkAccess.Internet)
                    {
                        try
                        {
                            if (refreshSessionResult.Success)
                            {
                                var appInit = await _appInstanceService.GetAppInitModelAsync().ConfigureAwait(false);

                                if (!Equals(appInit, null))
                                {
                                    if (appInit.ShowPrivacyNoticePrompt)
                                    {
                                        route = "NavigationPage/PrivacyNoticePage";

                                        // These parameters fully replace the entity ones, which is
                                        // why OnNavigatedToAsync rebuilds them once the privacy
                                        // notice is accepted.
                                        navParams = new NavigationParameters
                                        {
                                            {NavigationParams.AllowPrivacyAccept, true}
                                        };

                                        useModalNavigation = true;

                                        navParams.Add("useModalNavigation", useModalNavigation);
                                    }
                                }
                            }
                        }
                        #pragma warning disable CA1031 // Do not catch general exception types
                        catch (Exception ex)
                        #pragma warning restore CA1031 // Do not catch general exception types
                        {
                            await LogService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(), ex);
                        }
                    }

                    //check for NHS drift check and overide navigation 
                    bool navigateToDemographicDriftCheckPage = false;
                    // On drift, the already chosen route (role or privacy notice) is passed along
                    // as NavigationRoute. The absolute route then replaces the navigation stack,
                    // and idle tracking is not started on this path.
                    if (refreshSessionResult.Success && refreshSessionResult.IsDemographicDriftDetected)
                    {
                        navigateToDemographicDriftCheckPage = true;
                        
                        navParams.Add("NhsDemographicDriftDetails", refreshSessionResult.DemographicDriftDetails);
                        navParams.Add("NavigationRoute", route);

                        route = "/DemographicDriftCheckPage";
                    }
                    else if (PreferencesService.Get(SettingsKeys.IsPinSetup, false))
                    {
                        await _idleActivityService.StartTrackSessionAsync().ConfigureAwait(false);
                    }

                    // For a popup, the dialog is closed first and the route is ignored, unless
                    // drift was detected. In that case closing and navigating are both posted, in
                    // that order.
                    if (_isPopup)
                    {
                        DeviceService.BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.GoBackAsync();
                        });
                    }

                    if (!_isPopup || (_isPopup && navigateToDemographicDriftCheckPage))
                    {
                        DeviceService.BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.NavigateAsync(route, navParams);
                        });
                    }
                }

                // Runs as soon as navigation is queued, not when it completes, because
                // BeginInvokeOnMainThread returns immediately.
                Busy = false;
            }
        }

        /// <summary>
        /// Returns true once the stored lockout period has passed since the lockout began, clearing
        /// the lock. Example: a 15-minute lockout with 10 minutes passed restarts the timer for 5
        /// minutes and returns false.
        /// </summary>
        internal bool HasRemainingTime()
        {
            // With no stored lockout length, five minutes is assumed. TimerElapsed stores 0 here,
            // so a leftover IsLockedOut flag then unlocks at once.
            var lockoutTime = PreferencesService.Get(SettingsKeys.Lockout, SettingsKeys.FiveMinLockout);

            var timePassed = TimeElapsedSinceLockout();

            // The comparison is strict, so at exactly the lockout length the user is still locked.
            if (timePassed.TotalMinutes > lockoutTime)
            {
                _isLocked = false;
                PreferencesService.Set(SettingsKeys.IsLockedOut, false);
            }
            else
            {
                var timeRemaining = TimeSpan.FromMinutes(lockoutTime) - timePassed;

                // The in-memory timer is gone after a restart, so it is recreated for the
                // remainder only. For example, 60 minutes with 45 passed gives a 15-minute timer.
                StartTimerFor(timeRemaining);

                // The message reports the full lockout length, not the time remaining.
                ErrorText = string.Format(Resources.Strings.AppResources.IncorrectPinLockOut, lockoutTime);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when no lockout is active and the PIN equals the stored passcode.
        /// Reading the persisted flag first makes a lockout survive a new instance.
        /// </summary>
        internal async Task<bool> IsMatchAsync()
        {
            _isLocked = PreferencesService.Get(SettingsKeys.IsLockedOut, false);

            if (_isLocked)
            {
                if (!HasRemainingTime())
                {
                    return false;
                }
            }

            var credentials = await AuthService.GetCurrentUserCredentials();

            // Missing credentials are treated as an unusable session: the user is told, logged out
            // and sent to login, and the event is recorded before false is returned.
            if (Equals(credentials, null))
            {
                await PopupService.ShowInformationPopup(Resources.Strings.AppResources.ForceLogoutMessagePinLogin);

                await ForceLogoutAsync();

                _eventTrackerService.SendEvent(AnalyticsEventType.AC100, new()
                {
                    ["UserDetails"] = "Null"
                });

                return false;
            }

            // An exact string comparison against the untrimmed PIN. Attempts made during a lockout
            // returned earlier, so they are never counted.
            if (Pin == credentials.Passcode) return true;

            _incorrectAttemptsCounter++;

            // The thresholds are 3 (five minutes), 6 (fifteen) and 9 (sixty). For example, wrong
            // attempts 1 and 2 show IncorrectPin and attempt 3 locks for five minutes.
            switch (_incorrectAttemptsCounter)
            {
                case 3:
                    StartTimerFor(TimeSpan.FromMinutes(SettingsKeys.FiveMinLockout));

                    PreferencesService.Set(SettingsKeys.Lockout, SettingsKeys.FiveMinLockout);
                    // A local DateTime.Now is stored to match the local-time subtraction in
                    // TimeElapsedSinceLockout.
                    PreferencesService.Set(SettingsKeys.LockoutStart, DateTime.Now);
                    
                    ErrorText = string.Format(Resources.Strings.AppResources.IncorrectPinLockOut, SettingsKeys.FiveMinLockout);
                    break;

                case 6:
                    StartTimerFor(TimeSpan.FromMinutes(SettingsKeys.FifteenMinLockout));

                    PreferencesService.Set(SettingsKeys.Lockout, SettingsKeys.FifteenMinLockout);
                    PreferencesService.Set(SettingsKeys.LockoutStart, DateTime.Now);

                    ErrorText = string.Format(Resources.Strings.AppResources.IncorrectPinLockOut, SettingsKeys.FifteenMinLockout);
                    break;

                case 9:
                    StartTimerFor(TimeSpan.FromMinutes(SettingsKeys.SixtyMinLockout));
                    
                    PreferencesService.Set(SettingsKeys.Lockout, SettingsKeys.SixtyMinLockout);
                    PreferencesService.Set(SettingsKeys.LockoutStart, DateTime.Now);

                    ErrorText = string.Format(Resources.Strings.AppResources.IncorrectPinLockOut, SettingsKeys.SixtyMinLockout);

                    // Resetting after the sixty-minute lockout makes the tenth wrong attempt count
                    // as 1, so the 3/6/9 cycle repeats.
                    _incorrectAttemptsCounter = 0;
                    break;

                default:
                    ErrorText = Resources.Strings.AppResources.IncorrectPin;

                    break;
            }

            return false;
        }

        /// <summary>
        /// Marks the user locked in memory and in preferences, then starts a timer for the
        /// interval. AutoReset keeps its default, so TimerElapsed stops the timer on the first
        /// tick.
        /// </summary>
        internal void StartTimerFor(TimeSpan interval)
        {
            _isLocked = true;
            PreferencesService.Set(SettingsKeys.IsLockedOut, true);

            _timer = new System.Timers.Timer();
            _timer.Elapsed += TimerElapsed;
            _timer.Interval = interval.TotalMilliseconds;
            _timer.Enabled = true;
            _timer.Start();
        }

        /// <summary>
        /// Opens ForgotPinPopup modally and leaves any logout decision to that popup.
        /// </summary>
        internal async Task LogoutAsync()
        {
            Busy = true;

            _keyboardHelper.HideKeyboard();

            var navParams = new NavigationParameters
            {
                { KnownNavigationParameters.UseModalNavigation, true }
            };

            await Navigation.NavigateAsync("ForgotPinPopup", navParams);

            Busy = false;
        }

        /// <summary>
        /// MaternityNotes loads maternity preferences, and every other type, BabyDiary included,
        /// loads neonatal ones. Both always force a refresh and discard the result. Errors are
        /// logged and swallowed so unlocking still navigates.
        /// </summary>
        private async Task GetCareLocationPreferencesAsync(Guid entityId, CareRecordType recordType)
        {
            try
            {
                if (recordType == CareRecordType.MaternityNotes)
                {
                    await _preferencesService.GetMaternityPreferencesAsync(entityId, GetCurrentCancellationToken(), forceRefresh: true).ConfigureAwait(false);
                }
                else
                {
                    await _preferencesService.GetNeonatalPreferencesAsync(entityId, GetCurrentCancellationToken(), forceRefresh: true).ConfigureAwait(false);
                }
            }
            catch (Exception ex) 
            {
                await LogService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(), ex);
            }
        }

        private bool IsValid()
        {
            if (Pin.Trim().Length < 6)
            {
                ErrorText = Resources.Strings.AppResources.PinNotValid;

                return false;
            }

            ErrorText = string.Empty;

            return true;
        }

        /// <summary>
        /// Runs on a timer thread. It clears the lock flags and stores a zero lockout length, but
        /// leaves LockoutStart, the attempt counter and any lockout message unchanged.
        /// </summary>
        private void TimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _isLocked = false;
            PreferencesService.Set(SettingsKeys.IsLockedOut, false);
            PreferencesService.Set(SettingsKeys.Lockout, 0);
            _timer.Stop();
        }

        private TimeSpan TimeElapsedSinceLockout()
        {
            // If no lockout start has been saved, the fallback is the current time, so the
            // elapsed time is close to zero and a saved lockout still counts as fully remaining.
            var lockoutStart = PreferencesService.Get(SettingsKeys.LockoutStart, DateTime.Now);

            // Both times are local, so changing the device clock shifts the computed elapsed time.
            return DateTime.Now - lockoutStart;
        }

        /// <summary>
        /// Ends the session, then uses an absolute route to replace the stack with the login page.
        /// The login page is told to redirect to the welcome page.
        /// </summary>
        internal async Task ForceLogoutAsync()
        {
            Busy = true;

            await _logoutService.EndSession();

            var navParams = new NavigationParameters
            {
                { NavigationParams.PageRedirect, "/NavigationPage/WelcomePage" }
            };

            await Navigation.NavigateAsync("/NavigationPage/LoginPage", navParams);

            Busy = false;
        }
    }
}
