/*
 * GoNextAsync runs its steps in a fixed order: validate the PIN pair, require internet, refresh
 * the session, and only then save the PIN and mark it as set up. A failed refresh therefore leaves
 * no new PIN stored. It then updates roles, picks the most recent record, builds the route and its
 * parameters from that record, registers for push notifications and starts idle tracking. The
 * route is kept in fields because, when the privacy notice must come first, OnNavigatedToAsync
 * finishes the journey once the user returns having accepted it.
 */
using System;
using System.Threading.Tasks;
using BadgerNotes.Helpers;
using BadgerNotes.Models;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Models.Navigation;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Microsoft.Maui.Networking;
using Priderel.Shared.Mobile.Framework.Helpers;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels.Auth;

/// <summary>
/// After a login or a new account the user chooses the PIN that unlocks the app from then on.
/// The session is refreshed, the care records read and the most recent one selected, then the
/// app opens on it (after the privacy notice when the server asks for it).
/// </summary>
public class CreatePinPageViewModel : AppBaseViewModel
{
    private readonly IKeyboardHelper _keyboardHelper;
    private readonly IMembershipService _membershipService;
    private readonly IAppInstanceService _appInstanceService;
    private readonly IIdleActivityService _idleActivityService;
    private readonly ISharedPushNotificationService _sharedPushNotificationService;
    private readonly ILanguageService _languageService;

    private string _pin = string.Empty;
    private string _retypedPin = string.Empty;
    private string _errorText = string.Empty;
    /// <summary>
    /// Set to true by the sign-up pages and passed to the language logging, so that registration
    /// and login are told apart.
    /// </summary>
    private bool _isFromRegistration;
    /// <summary>
    /// Remembered so that Cancel leaves the page the same way it was opened.
    /// </summary>
    private bool _useModalNavigation;
    /// <summary>
    /// Route and parameters for the chosen record; both stay null until GoNextAsync has built them.
    /// </summary>
    private string _route;
    private NavigationParameters _routeParams;

    public bool NextEnabled => !string.IsNullOrEmpty(Pin) && !string.IsNullOrEmpty(RetypedPin);

    public bool HasErrorText => !string.IsNullOrWhiteSpace(ErrorText);

    public string Pin
    {
        get => _pin;
        set
        {
            // Any edit clears the error. Null is stored as empty, and NextEnabled is raised so
            // that NextCommand asks again whether it can run.
            ErrorText = string.Empty;
            if (SetProperty(ref _pin, value ?? string.Empty))
                RaisePropertyChanged(nameof(NextEnabled));
        }
    }

    public string RetypedPin
    {
        get => _retypedPin;
        set
        {
            ErrorText = string.Empty;
            if (SetProperty(ref _retypedPin, value ?? string.Empty))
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

    public DelegateCommand NextCommand { get; }

    public DelegateCommand CancelCommand { get; }

    public CreatePinPageViewModel(IBaseServiceContainer baseServiceContainer,
        ILogService logService,
        IAuthService authService,
        IKeyboardHelper keyboardHelper,
        IMembershipService membershipService,
        IAppInstanceService appInstanceService,
        IIdleActivityService idleActivityService,
        ISharedPushNotificationService sharedPushNotificationService,
        ILanguageService languageService,
        IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        _keyboardHelper = keyboardHelper;
        _membershipService = membershipService;
        _appInstanceService = appInstanceService;
        _idleActivityService = idleActivityService;
        _sharedPushNotificationService = sharedPushNotificationService;
        _languageService = languageService;

        NextCommand = new DelegateCommand(async () => await InvokeAsync(GoNextAsync), () => NextEnabled && CanExecute)
            .ObservesProperty(() => NextEnabled)
            .ObservesProperty(() => CanExecute);
        CancelCommand = new DelegateCommand(async () => await InvokeAsync(CancelAsync))
            .ObservesCanExecute(() => CanExecute);
    }

    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        _isFromRegistration = parameters.GetValue<bool>(NavigationParams.IsFromRegistration);
        _useModalNavigation = parameters.GetValue<bool>(KnownNavigationParameters.UseModalNavigation);

        await base.OnNavigatedToNewAsync(parameters);
    }

    public override async Task OnNavigatedToAsync(INavigationParameters parameters)
    {
        // Back from the privacy notice once it is accepted: on into the app.
        if (parameters.GetValue<bool>(NavigationParams.PrivacyAccepted) && _route != null)
        {
            // _route is tested above as well, so an acceptance that arrives before GoNextAsync has
            // built the route does nothing here.
            await Navigation.NavigateAsync(_route, _routeParams);
        }

        await base.OnNavigatedToAsync(parameters);
    }

    internal async Task GoNextAsync()
    {
        Busy = true;

        _keyboardHelper.HideKeyboard();

        // PIN rules are checked before the network test, so a bad PIN is reported even when
        // offline.
        var pinError = PinHelper.HasError(Pin, RetypedPin);

        if (!string.IsNullOrEmpty(pinError))
        {
            ErrorText = pinError;
            Busy = false;
            return;
        }

        // The care records come from the server, so a new sign-in needs it.
        if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            await PopupService.ShowInformationPopup(AppResources.NoInternetConnection);
            Busy = false;
            return;
        }

        // A new account has no session yet; a login's session is renewed with the stored details.
        var refreshSessionResult = await AuthService.RefreshSession(GetCurrentCancellationToken());

        if (!refreshSessionResult.Success)
        {
            ErrorText = AppResources.LoginUnknownError;
            Busy = false;
            return;
        }

        // Reached only after a successful refresh. The IsPinSetup preference is set right after
        // the PIN is saved.
        await AuthService.SavePin(Pin);
        PreferencesService.Set(SettingsKeys.IsPinSetup, true);

        // Roles are refreshed before the most recent visible record is picked. The credentials are
        // read after both, so the record type, route, parameters and push registration all use the
        // same SelectedEntityId.
        await _membershipService.UpdateUserRolesAsync(GetCurrentCancellationToken());
        await _membershipService.SelectMostRecentVisibleEntity();

        var user = await AuthService.GetCurrentUserCredentials();
        var careRecordType = await _membershipService.GetRoleEntityTypeAsync(user.SelectedEntityId);

        _routeParams = new NavigationParameters
        {
            { NavigationParams.SelectedEntityId, user.SelectedEntityId },
            { NavigationParams.CareRecordType, careRecordType }
        };

        // Only baby diary records carry the reports-access flag; other types get just the id and
        // the type.
        if (careRecordType == CareRecordType.BabyDiary)
        {
            _routeParams.Add(NavigationParams.HasBabyCareRecordReportsAccess, await _membershipService.HasBabyCareRecordReportsAccessAsync(user.SelectedEntityId));
        }

        _route = await _membershipService.GetRoleNavigationRouteAsync(user.SelectedEntityId);

        // With no selected record (Guid.Empty) push registration is skipped, but the app still
        // navigates.
        if (user.SelectedEntityId != Guid.Empty)
        {
            await _sharedPushNotificationService.RegisterAsync(user.SelectedEntityId, GetCurrentCancellationToken());
        }

        _languageService.LogLanguageOnCompletedRegistrationAndLogin(_isFromRegistration);

        await _idleActivityService.StartTrackSessionAsync();

        var appInit = await _appInstanceService.GetAppInitModelAsync();

        // A missing init model counts as no prompt. For example, if ShowPrivacyNoticePrompt is
        // true, the notice opens modally and _route waits for OnNavigatedToAsync; if it is false
        // or null, the app goes to _route at once.
        if (appInit?.ShowPrivacyNoticePrompt == true)
        {
            await Navigation.NavigateAsync("NavigationPage/PrivacyNoticePage", new NavigationParameters
            {
                { NavigationParams.AllowPrivacyAccept, true },
                { KnownNavigationParameters.UseModalNavigation, true }
            });
        }
        else
        {
            // Without the notice, the route is followed at once with the parameters built above.
            await Navigation.NavigateAsync(_route, _routeParams);
        }

        Busy = false;
    }

    internal async Task CancelAsync()
    {
        Busy = true;

        // Goes back with the same modal flag the page was opened with.
        await Navigation.GoBackAsync(new NavigationParameters
        {
            { KnownNavigationParameters.UseModalNavigation, _useModalNavigation }
        });

        Busy = false;
    }
}
