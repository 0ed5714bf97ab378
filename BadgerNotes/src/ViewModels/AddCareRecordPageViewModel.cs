/*
 * Adds a care record from an activation phrase. ValidateActivationCodeAsync signs up with the
 * phrase, refreshes the session, then branches on the identity provider type. For the Standard
 * provider it opens a verification page, and OnNavigatedToAsync resumes when that page navigates
 * back with an invite id and verification code. For NhsLogin it goes straight to
 * NavigateToNewRecordsPopupAsync, which creates the account and compares the refreshed roles with
 * the _cachedRoles snapshot taken by LoadDataAsync on first navigation. New entity ids open a
 * selection popup, and its back navigation refreshes the flyout and leaves the page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Helpers;
using BadgerNotes.Models.Http;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using BadgerNotes.Views.Popups;
using Priderel.PatientPortal.ServiceModels.IdentityProviders;
using Priderel.PatientPortal.ServiceModels.Membership;
using Priderel.PatientPortal.ServiceModels.Register;
using Priderel.Shared.Mobile.Framework.CustomControls.FlyoutView;
using Priderel.Shared.Mobile.Framework.EventTracker.Enums;
using Priderel.Shared.Mobile.Framework.Helpers;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Priderel.PatientPortal.ServiceModels.Http;

namespace BadgerNotes.ViewModels
{
    public class AddCareRecordPageViewModel : AppBaseViewModel
    {
        private readonly IFlyoutService _flyoutService;
        private readonly IMembershipService _membershipService;
        private readonly IKeyboardHelper _keyboardHelper;
        private readonly ISignUpService _signUpService;
        private readonly IConfigurationRepository _configurationRepository;
        private readonly IAppInstanceService _appInstanceService;
        /// <summary>
        /// Bound to the phrase entry; it is sent both to sign-up and to the verification code
        /// request.
        /// </summary>
        private string _activationPhrase;
        private string _errorText = string.Empty;
        /// <summary>
        /// Role snapshot used as the baseline for spotting entities added by the new account; it is
        /// replaced on each first navigation.
        /// </summary>
        private EntityRolesList _cachedRoles;
        /// <summary>
        /// Set only in ValidateActivationCodeAsync; NavigateToNewRecordsPopupAsync reads its
        /// Password and Passcode, so validation has to run first.
        /// </summary>
        private IMobileUser _currentUser;
        /// <summary>
        /// Comes from the verification page's back-navigation parameters under Standard, or from
        /// the sign-up result under NhsLogin.
        /// </summary>
        private Guid _inviteId;
        private string _verificationCode;

        public string ActivationPhrase
        {
            get => _activationPhrase;
            set
            {
                // Clears any earlier failure message on every assignment, even when the phrase is
                // unchanged, so typing hides stale errors.
                ErrorText = string.Empty;

                // NextEnabled is derived from the phrase, so its change is raised here to let
                // NextCommand re-query its can-execute state.
                if (SetProperty(ref _activationPhrase, value))
                    RaisePropertyChanged(nameof(NextEnabled));
            }
        }

        public string ErrorText
        {
            get => _errorText;
            set
            {
                if (SetProperty(ref _errorText, value))
                    RaisePropertyChanged(nameof(HasErrorText));
            }
        }

        /// <summary>
        /// A phrase of only spaces counts as empty, so Next stays disabled.
        /// </summary>
        public bool NextEnabled => !string.IsNullOrWhiteSpace(ActivationPhrase);

        public bool HasErrorText => !string.IsNullOrWhiteSpace(ErrorText);

        public DelegateCommand NextCommand { get; }

        public DelegateCommand CancelCommand { get; }

        public AddCareRecordPageViewModel(IBaseServiceContainer baseServiceContainer,
            ILogService logService,
            IAuthService authService,
            IMembershipService membershipService,
            ISignUpService signUpService,
            IFlyoutService flyoutService,
            IKeyboardHelper keyboardHelper,
            IConfigurationRepository configurationRepository,
            IAppInstanceService appInstanceService,
            IAnalyticsLogger analyticsLogger)
            : base(baseServiceContainer, logService, authService, analyticsLogger)
        {
            _membershipService = membershipService;
            _signUpService = signUpService;
            _flyoutService = flyoutService;
            _keyboardHelper = keyboardHelper;
            _configurationRepository = configurationRepository;
            _appInstanceService = appInstanceService;

            // Next runs only when the phrase is non-blank and CanExecute holds; observing both
            // properties re-evaluates the command whenever either raises a change.
            NextCommand = new DelegateCommand(async () => await InvokeAsync(ValidateActivationCodeAsync),
                    () => NextEnabled && CanExecute)
                .ObservesProperty(() => NextEnabled)
                .ObservesProperty(() => CanExecute);

            CancelCommand = new DelegateCommand(async () => await InvokeAsync(async () => await NavigateBackAsync()))
                .ObservesCanExecute(() => CanExecute);
        }

        /// <summary>
        /// The role baseline is loaded before the base handler runs, so _cachedRoles is in place
        /// before any later comparison.
        /// </summary>
        public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
        {
            await InvokeAsync(async () => await LoadDataAsync().ConfigureAwait(false));
            await base.OnNavigatedToNewAsync(parameters);
        }

        public override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            await base.OnNavigatedToAsync(parameters);

            // A return from the verification page carries inviteId; verificationCode is cast from
            // the same parameters and is expected alongside it.
            if (parameters.GetNavigationMode() == NavigationMode.Back && parameters.ContainsKey("inviteId"))
            {
                _inviteId = (Guid)parameters["inviteId"];
                _verificationCode = (string)parameters["verificationCode"];

                await InvokeAsync(async () => await NavigateToNewRecordsPopupAsync());
            }

            // A return from the record selection popup carries the chosen entity, which ends this
            // page's flow.
            if (parameters.GetNavigationMode() == NavigationMode.Back &&
                parameters.ContainsKey("selectedEntityId"))
            {
                await InvokeAsync(async () =>
                {
                    var selectedEntityId = parameters["selectedEntityId"].ToString();

                    // The flyout is refreshed for the chosen entity before this page is popped.
                    _flyoutService.RefreshFlyout(typeof(AddCareRecordPageViewModel), selectedEntityId);

                    await NavigateBackAsync();
                });
            }
        }

        internal async Task NavigateToNewRecordsPopupAsync()
        {
            Busy = true;

            var identityProvider = await _appInstanceService.GetIdentityProviderTypeAsync();
            var success = false;
            var isDemographicsCheckFailure = false;

            // Standard accounts are created from the invite id and verification code; the stored
            // password is passed for both password arguments.
            if (identityProvider == IdentityProviderType.Standard)
            {
                var result = await _signUpService.CreateAccountAsync(_inviteId, _verificationCode,
                    _currentUser.Password, _currentUser.Password, GetCurrentCancellationToken(), _currentUser.Passcode).ConfigureAwait(false);
                success = result.Success && result.HasValue;
            }
            else if (identityProvider == IdentityProviderType.NhsLogin)
            {
                // NhsLogin stores the invite id in secure storage, then creates the account from
                // the saved refresh token instead of a verification code.
                await SecureStorage.SetAsync("InviteId", _inviteId.ToString());

                var refreshToken = await _configurationRepository.GetConfigurationAsync("REFRESH_TOKEN");
                var result = await _signUpService.CreateAccountAsync(refreshToken.Value, GetCurrentCancellationToken(), _currentUser.Passcode).ConfigureAwait(false);

                success = result.Success && result.HasValue;

                if (!success)
                {
                    // A failure whose message equals the InvalidDemographics enum name gets its
                    // own error text below.
                    if (result.Message == Priderel.PatientPortal.ServiceModels.Http.HttpStatusCode.CustomHttpStatusCode.InvalidDemographics.ToString())
                        isDemographicsCheckFailure = true;
                }
            }

            if (success)
            {
                var updatedUserRoles = await _membershipService.UpdateAndGetVisibleUserRolesAsync(GetCurrentCancellationToken()).ConfigureAwait(false);
                var oldList = _cachedRoles.ToList();

                // Picks the entity ids in the updated roles that are absent from the snapshot,
                // without repeats. Example: snapshot {A, B} and updated {A, B, C, C} give [C].
                var newEntities = updatedUserRoles
                                    .ToList()
                                    .Where(entity =>
                                        oldList.All(careRecord => careRecord.EntityId != entity.EntityId))
                                    .Select(entity => entity.EntityId)
                                    .Distinct()
                                    .ToList();

                if (newEntities.Any())
                {
                    // Navigation is dispatched to the main thread because the
                    // ConfigureAwait(false) awaits above may resume elsewhere; Busy is cleared
                    // without waiting for the popup.
                    DeviceService.BeginInvokeOnMainThread(async () =>
                    {
                        var navParam = new NavigationParameters
                        {
                            {"pageFilterList", newEntities},
                            {"useModalNavigation", true }
                        };
                        await Navigation.NavigateAsync(nameof(CareRecordSelectPopup), navParam);

                    });
                }
                else
                {
                    // The account was created but no entity was new, so the user is told there is
                    // nothing to add.
                    ErrorText = AppResources.CarePlanAddNoNewPlans;
                }
            }
            else
            {
                if (isDemographicsCheckFailure)
                    ErrorText = AppResources.DemopgraphicsChecksFailed;
                else
                    ErrorText = AppResources.CareRecordAddActivationFailure;
            }

            Busy = false;
        }

        /// <summary>
        /// Called on first navigation to record the roles visible before any new activation.
        /// </summary>
        internal async Task LoadDataAsync()
        {
            var currentUserRoles = await _membershipService.UpdateAndGetVisibleUserRolesAsync(GetCurrentCancellationToken()).ConfigureAwait(false);
            _cachedRoles = currentUserRoles;

            // With no role list, the flow cannot continue, and the message is set on the main
            // thread.
            if (Equals(_cachedRoles, null))
            {
                DeviceService.BeginInvokeOnMainThread(() => { ErrorText = AppResources.CareRecordAddCannotContinue; });
            }
        }

        internal async Task ValidateActivationCodeAsync()
        {
            Busy = true;
            _keyboardHelper.HideKeyboard();

            // When offline, a popup is shown and the method returns before any service call.
            if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
            {
                await PopupService.ShowInformationPopup(AppResources.CareRecordAddOfflineWarning);
                Busy = false;
                return;
            }

            _currentUser = await AuthService.GetCurrentUserCredentials().ConfigureAwait(false);

            var username = _currentUser.Username;

            // When the stored credentials have no username, the membership account's email address
            // is used for sign-up instead.
            if (_currentUser.Username == null)
            {
                var currentUser = await _membershipService.GetCurrentUserAsync(GetCurrentCancellationToken());
                username = currentUser.EmailAddress;
            }

            // Both Success and HasValue must hold before signUp.Value is read below.
            var signUp = await _signUpService.SignUpAsync(username, ActivationPhrase, GetCurrentCancellationToken()).ConfigureAwait(false);

            if (signUp.Success && signUp.HasValue)
            {
                // The session is refreshed after sign-up; a failed refresh shows the generic login
                // error and stops the flow.
                var authResult = await AuthService.RefreshSession(GetCurrentCancellationToken()).ConfigureAwait(false);

                if (authResult.Success)
                {
                    ErrorText = string.Empty;

                    var identityProvider = await _appInstanceService.GetIdentityProviderTypeAsync();

                    if (identityProvider == IdentityProviderType.Standard)
                    {
                        var verificationCode = await _signUpService.SendVerificationCode(username,
                            ActivationPhrase, GetCurrentCancellationToken());

                        // Only a code that was actually sent moves on to the verification page;
                        // isFromCareRecordAdd is passed with a null value.
                        if (verificationCode != null && verificationCode.Sent)
                        {
                            var navParam = new NavigationParameters
                            {
                                {"inviteId", signUp.Value.InviteId},
                                {"isFromCareRecordAdd", null},
                                {"useModalNavigation", true }
                            };

                            DeviceService.BeginInvokeOnMainThread(async () => await Navigation.NavigateAsync( "NavigationPage/VerifyNumberPage", navParam));
                        }
                        else
                        {
                            ErrorText = AppResources.CareRecordAddActivationFailure;
                            EventTracker.SendEvent(AnalyticsEventType.VerifyNumberFailed, null);
                            // The logged exception tells a null response apart from a response
                            // whose Sent is false.
                            Logger.Error(Helpers.CompilerHelpers.GetCurrentMethod(nameof(ValidateActivationCodeAsync)),
                                new Exception(verificationCode == null
                                    ? "Send verification code failed - response was null"
                                    : "Send verification code failed - response.Sent was false."));
                        }
                    }
                    else if (identityProvider == IdentityProviderType.NhsLogin)
                    {
                        // NhsLogin skips verification and takes the invite id straight from the
                        // sign-up result.
                        _inviteId = signUp.Value.InviteId;
                        await InvokeAsync(async () => await NavigateToNewRecordsPopupAsync());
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
        /// Shared by CancelCommand and the popup return path; it goes back with modal navigation
        /// and hides the keyboard first.
        /// </summary>
        internal async Task NavigateBackAsync()
        {
            Busy = true;
            _keyboardHelper.HideKeyboard();
            var navParam = new NavigationParameters
            {
                {"useModalNavigation", true }
            };
            await Navigation.GoBackAsync(navParam);
            Busy = false;
        }
    }
}
