/*
 * Drives the page where a signed-in user enters an activation phrase to add a care plan. Next runs
 * ValidateActivationCode, which registers the phrase with the sign-up service, refreshes the
 * session and then branches on the identity provider. For account management it sends a
 * verification code and opens the verify page, whose back navigation returns the invite id and
 * code to OnNavigatedToAsync. For external sign-in it goes straight on. Both paths end in
 * NavigateToNewRecordsPopup, which creates the account and offers only records missing from the
 * roles LoadData cached on first navigation.
 */
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Helpers;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.PatientPortal.ServiceModels.Http.HttpStatusCode;
using Priderel.PatientPortal.ServiceModels.IdentityProviders;
using Priderel.PatientPortal.ServiceModels.Membership;
using Priderel.PatientPortal.ServiceModels.Security.VerificationCodes;
using Priderel.Shared.Mobile.Framework.CustomControls.FlyoutView;
using Priderel.Shared.Mobile.Framework.EventTracker.Enums;
using Priderel.Shared.Mobile.Framework.Helpers;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using IConfiguration = BadgerNotes.Data.Models.Interfaces.IConfiguration;

namespace BadgerNotes.ViewModels
{
    public class CarePlanAddPageViewModel : AppBaseViewModel
    {
        private readonly IFlyoutService _flyoutService;
        private readonly IMembershipService _membershipService;
        private readonly IKeyboardHelper _keyboardHelper;
        private readonly ISignUpService _signUpService;
        private readonly IConfigurationRepository _configurationRepository;
        private readonly IAppInstanceService _appInstanceService;

        private string _activationPhrase;
        private string _errorText = string.Empty;
        /// <summary>
        /// Roles loaded when the page first opens. NavigateToNewRecordsPopup treats any entity id
        /// absent from this list as newly added. Stays null if the load returned null.
        /// </summary>
        private EntityRolesList _cachedRoles;
        /// <summary>
        /// Set by ValidateActivationCode. NavigateToNewRecordsPopup reads its Password and
        /// Passcode, so that method must not run before validation has filled this.
        /// </summary>
        private IMobileUser _currentUser;
        /// <summary>
        /// Comes either from the sign-up result (external sign-in) or from the verify page's back
        /// navigation parameters (account management).
        /// </summary>
        private Guid _inviteId;
        private string _verificationCode;

        public string ActivationPhrase
        {
            get => _activationPhrase;
            set
            {
                // The error is cleared on every assignment, even when the value is unchanged, so
                // any edit hides a stale message.
                ErrorText = string.Empty;
                if (SetProperty(ref _activationPhrase, value))
                {
                    // Next depends on the phrase, so its enabled state is re-raised only when the
                    // phrase actually changes.
                    RaisePropertyChanged(nameof(NextEnabled));
                }
            }
        }

        public string ErrorText
        {
            get => _errorText;
            set
            {
                if (SetProperty(ref _errorText, value))
                {
                    RaisePropertyChanged(nameof(HasErrorText));
                }
            }
        }

        public bool NextEnabled => !string.IsNullOrWhiteSpace(ActivationPhrase);

        public bool HasErrorText => !string.IsNullOrWhiteSpace(ErrorText);

        public DelegateCommand NextCommand { get; }

        public DelegateCommand CancelCommand { get; }

        public CarePlanAddPageViewModel(
           IBaseServiceContainer baseServiceContainer,
           ILogService logService,
           IAuthService authService,
           IMembershipService membershipService,
           ISignUpService signUpService,
           IFlyoutService flyoutService,
           IKeyboardHelper keyboardHelper,
           IConfigurationRepository configurationRepository,
           IAppInstanceService appInstanceService)
           : base(baseServiceContainer, logService, authService)
        {
            _membershipService = membershipService;
            _signUpService = signUpService;
            _flyoutService = flyoutService;
            _keyboardHelper = keyboardHelper;
            _configurationRepository = configurationRepository;
            _appInstanceService = appInstanceService;

            // Next is enabled only when the phrase has non-whitespace text and the base view model
            // reports CanExecute. Observing both properties re-evaluates it when either raises a
            // change.
            NextCommand = new DelegateCommand(
                async () => await InvokeAsync(ValidateActivationCode),
                () => NextEnabled && CanExecute)
                .ObservesProperty(() => NextEnabled)
                .ObservesProperty(() => CanExecute);

            CancelCommand = new DelegateCommand(
                async () => await InvokeAsync(async () => await NavigateBack()))
                .ObservesCanExecute(() => CanExecute);
        }

        public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
        {
            // Caches the current roles before any activation so later role lists can be diffed
            // against them.
            await InvokeAsync(async () => await LoadData().ConfigureAwait(false));

            await base.OnNavigatedToNewAsync(parameters);
        }

        public override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            await base.OnNavigatedToAsync(parameters);

            // Returning from the verify page supplies the invite id and verification code needed
            // to create the account on the account management path.
            if (parameters.GetNavigationMode() == NavigationMode.Back && parameters.ContainsKey("inviteId"))
            {
                _inviteId = (Guid)parameters["inviteId"];
                _verificationCode = (string)parameters["verificationCode"];

                await InvokeAsync(async () => await NavigateToNewRecordsPopup());
            }

            // Returning from the record selection popup with a choice points the flyout at that
            // entity and then closes this modal page.
            if (parameters.GetNavigationMode() == NavigationMode.Back && parameters.ContainsKey("selectedEntityId"))
            {
                await InvokeAsync(async () =>
                {
                    _flyoutService.RefreshFlyout(typeof(CarePlanAddPageViewModel), parameters["selectedEntityId"].ToString());
                    await NavigateBack();
                });
            }
        }

        /// <summary>
        /// Creates or activates the account for the stored invite, then offers the newly gained
        /// records. The outcome is reported through ErrorText: no new records, a failed demographic
        /// check, or a general activation failure.
        /// </summary>
        internal async Task NavigateToNewRecordsPopup()
        {
            Busy = true;
            var identityProviderType = await _appInstanceService.GetIdentityProviderTypeAsync();
            var accountCreated = false;
            var isDemopgraphicsCheckFailure = false;

            switch (identityProviderType)
            {
                case IdentityProviderType.BadgerAccountManagement:
                    {
                        // The account is created from the invite id, the code confirmed on the
                        // verify page, the user's stored password (passed for both password
                        // arguments) and the passcode.
                        var response = await _signUpService.CreateAccountAsync(
                        _inviteId,
                        _verificationCode,
                        _currentUser.Password,
                        _currentUser.Password,
                        GetCurrentCancellationToken(),
                        _currentUser.Passcode).ConfigureAwait(false);
                        accountCreated = response.Success && response.HasValue;
                    }
                    break;
                case IdentityProviderType.External:
                    {
                        // The invite id is persisted in secure storage under the key InviteId
                        // before the account call.
                        await SecureStorage.SetAsync("InviteId", _inviteId.ToString());

                        // Account is already created when signed in via azure.
                        // So sign up is the user's way of providing activation code.
                        
                        // Refresh the existing session with the correct care plan.
                        IConfiguration refreshTokenConfiguration = await _configurationRepository.GetConfigurationAsync("REFRESH_TOKEN");

                        // This overload takes the stored refresh token value instead of an invite
                        // id and code.
                        var response = await _signUpService.CreateAccountAsync(
                            refreshTokenConfiguration.Value,
                            GetCurrentCancellationToken(),
                            _currentUser.Passcode).ConfigureAwait(false);

                        accountCreated = response.Success && response.HasValue;

                        if (!accountCreated)
                        {
                            // A failure whose message equals the name of the demographic
                            // validation status gets its own error text instead of the general
                            // activation failure.
                            if (response.Message == CustomHttpStatusCode.DemographicInformationValidationFailed.ToString())
                            {
                                // Demopgraphic check failed
                                isDemopgraphicsCheckFailure = true;
                            }
                        }
                    }
                    break;
            } 

            if (accountCreated)
            {
                var rolesResult = await _membershipService.GetUserRolesAsync(GetCurrentCancellationToken()).ConfigureAwait(false);

                // Navigate to page to select a new record.
                var oldList = _cachedRoles?.ToList();

                // Example: cached roles hold entities A and B, and the refreshed list holds A, B,
                // C and C. The filter keeps C twice and Distinct reduces it to [C]. With no cached
                // list, every returned entity counts as new.
                var result = rolesResult
                    .ToList()
                    .Where(entity => oldList == null || oldList.All(careRecord => careRecord.EntityId != entity.EntityId))
                    .Select(entity => entity.EntityId)
                    .Distinct()
                    .ToList();

                if (result.Any())
                {
                    var navParams = new NavigationParameters
                    {
                        {"pageFilterList", result}
                    };

                    // The earlier awaits use ConfigureAwait(false) and may not resume on the UI
                    // thread, so navigation is marshalled to the main thread. It is queued there
                    // and not awaited.
                    DeviceService.BeginInvokeOnMainThread(async () => await Navigation.NavigateAsync("CareRecordSelectPopup", navParams));
                }
                else
                {
                    // Account creation succeeded, but every returned role was already known.
                    ErrorText = AppResources.CarePlanAddNoNewPlans;
                }
            }
            else if(isDemopgraphicsCheckFailure)
            {
                ErrorText = AppResources.DemopgraphicsChecksFailed;
            }
            else
            {
                ErrorText = AppResources.CareRecordAddActivationFailure;
            }

            Busy = false;
        }

        /// <summary>
        /// Fetches the user's roles and keeps them as the baseline for later comparison. A null
        /// result shows a cannot-continue error, which is set on the main thread because the await
        /// above may not resume on the UI thread.
        /// </summary>
        internal async Task LoadData()
        {
            var roles = await _membershipService.GetUserRolesAsync(GetCurrentCancellationToken()).ConfigureAwait(false);
            _cachedRoles = roles;

            if (Equals(_cachedRoles, null))
            {
                DeviceService.BeginInvokeOnMainThread(() =>
                {
                    ErrorText = AppResources.CareRecordAddCannotContinue;
                });
            }
        }

        /// <summary>
        /// Handles Next: checks connectivity, signs up with the phrase, refreshes the session, then
        /// continues according to the identity provider type.
        /// </summary>
        internal async Task ValidateActivationCode()
        {
            Busy = true;
            _keyboardHelper.HideKeyboard();

            if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
            {
                await PopupService.ShowInformationPopup(AppResources.CareRecordAddOfflineWarning);
                Busy = false;

                return;
            }

            _currentUser = await AuthService.GetCurrentUserCredentials().ConfigureAwait(false);

            string userName = _currentUser.Username;

            // The stored credentials may carry no username, so the email address from the server's
            // current user profile is used as the sign-up user name.
            if (_currentUser.Username == null)
            {
                //For azure sign in - we need to get username/email from server
                userName = (await _membershipService.GetCurrentUserAsync(GetCurrentCancellationToken())).EmailAddress;
            }

            var signUp = await _signUpService.SignUpAsync(
                userName,
                ActivationPhrase,
                GetCurrentCancellationToken()).ConfigureAwait(false);

            if (signUp.Success && signUp.HasValue)
            {
                // The session is refreshed after a successful sign-up before going further. If the
                // refresh fails, only the generic login error is shown.
                var refreshSession = await AuthService.RefreshSession(GetCurrentCancellationToken()).ConfigureAwait(false);

                if (refreshSession.Success)
                {
                    ErrorText = string.Empty;

                    var identityProviderType = await _appInstanceService.GetIdentityProviderTypeAsync();

                    switch (identityProviderType)
                    {
                        case IdentityProviderType.BadgerAccountManagement:
                            {
                                // Send verification code to mobile user using the respective medthod.
                                VerificationCodeSendResult result = await _signUpService.SendVerificationCode(userName, ActivationPhrase, GetCurrentCancellationToken());

                                // On success, the verify page opens modally inside a navigation
                                // page, carrying the invite id and an isFromCareRecordAdd key with
                                // a null value. Its back navigation is handled in
                                // OnNavigatedToAsync.
                                if (result is not null && result.Sent)
                                {
                                    var navParam = new NavigationParameters
                                    {
                                        {"inviteId", signUp.Value.InviteId},
                                        {"isFromCareRecordAdd", null}
                                    };

                                    Device.BeginInvokeOnMainThread(async () => await Navigation.NavigateAsync("NavigationPage/VerifyNumberPage", navParam, true));
                                }
                                else
                                {
                                    ErrorText = AppResources.CareRecordAddActivationFailure;
                                    // A failed send records an analytics event and logs an
                                    // exception that says whether the result was null or not sent.
                                    EventTracker.SendEvent(AnalyticsEventType.BadgerPatientActivatedViaEmailVerificationToken);
                                    Logger.Error(CompilerHelpers.GetCurrentMethod(nameof(ValidateActivationCode)), new Exception((result == null ? "Send verification code failed - response was null" : "Send verification code failed - response.Sent was false.")));
                                }
                            }
                            break;
                        case IdentityProviderType.External:
                            // External sign-in has no verification step, so the invite id is
                            // stored and account activation runs immediately.
                            _inviteId = signUp.Value.InviteId;
                            await InvokeAsync(async () => await NavigateToNewRecordsPopup());

                            break;
                    }
                }
                else
                {
                    ErrorText = AppResources.LoginUnknownError;
                }

                Busy = false;
            }
            else
            {
                Busy = false;
                ErrorText = AppResources.CareRecordAddActivationFailure;
            }
        }

        /// <summary>
        /// Hides the keyboard and pops this modal page, keeping Busy set while the navigation is
        /// awaited.
        /// </summary>
        internal async Task NavigateBack()
        {
            Busy = true;
            _keyboardHelper.HideKeyboard();

            await Navigation.GoBackAsync(null, useModalNavigation: true);

            Busy = false;
        }
    }
}
