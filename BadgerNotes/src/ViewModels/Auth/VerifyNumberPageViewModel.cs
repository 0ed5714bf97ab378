/*
 * Verifies the code the user typed and routes onward by how the page was opened.
 * OnNavigatedToNewAsync stores the user id, the invite id and the flags from navigation.
 * GoNextAsync checks the network, then verifies through the auth service for a login or through
 * the sign-up service otherwise. On success it goes back to the care-record page, or on to
 * CreatePinPage or CreatePasswordPage. A failed check shows VerificationCodeIncorrect and sends an
 * analytics event. CancelCommand goes back modally or not, as the page was opened.
 */
using System;
using System.Threading.Tasks;
using BadgerNotes.Models.Navigation;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Microsoft.Maui.Networking;
using Priderel.Shared.Mobile.Framework.EventTracker.Enums;
using Priderel.Shared.Mobile.Framework.Helpers;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels.Auth;

/// <summary>
/// Checks the code sent by e-mail or SMS. A login goes on to choose a PIN; an invite goes on to
/// choose a password; adding a care record goes back to its page with the checked code.
/// </summary>
public class VerifyNumberPageViewModel : AppBaseViewModel
{
    private readonly ISignUpService _signUpService;
    private readonly IKeyboardHelper _keyboardHelper;

    private string _code = string.Empty;
    private string _errorText = string.Empty;
    /// <summary>
    /// Used only when _isFromLogin is set; otherwise the code is checked against _inviteId.
    /// </summary>
    private Guid _userId;
    private Guid _inviteId;
    private bool _isFromLogin;
    private bool _isFromCareRecordAdd;
    private bool _useModalNavigation;

    /// <summary>
    /// Input of only whitespace leaves Next disabled; Code is already trimmed in its setter.
    /// </summary>
    public bool NextEnabled => !string.IsNullOrWhiteSpace(Code);

    public bool HasErrorText => !string.IsNullOrWhiteSpace(ErrorText);

    public string Code
    {
        get => _code;
        set
        {
            // Editing the code clears the last error.
            ErrorText = string.Empty;
            // " 4821 " is stored as "4821"; spaces inside the code are kept.
            if (SetProperty(ref _code, value?.Trim() ?? string.Empty))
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

    public VerifyNumberPageViewModel(IBaseServiceContainer baseServiceContainer,
        ILogService logService,
        IAuthService authService,
        ISignUpService signUpService,
        IKeyboardHelper keyboardHelper,
        IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        _signUpService = signUpService;
        _keyboardHelper = keyboardHelper;

        NextCommand = new DelegateCommand(async () => await InvokeAsync(GoNextAsync), () => NextEnabled && CanExecute)
            .ObservesProperty(() => NextEnabled)
            .ObservesProperty(() => CanExecute);
        CancelCommand = new DelegateCommand(async () => await InvokeAsync(CancelAsync))
            .ObservesCanExecute(() => CanExecute);
    }

    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        _userId = parameters.GetValue<Guid>(NavigationParams.UserId);
        _inviteId = parameters.GetValue<Guid>(NavigationParams.InviteId);
        // When this is false, GoNextAsync verifies against the invite instead of the user.
        _isFromLogin = parameters.GetValue<bool>(NavigationParams.IsFromLogin);
        // The care-record page sends the key with no value.
        _isFromCareRecordAdd = parameters.ContainsKey(NavigationParams.IsFromCareRecordAdd);
        // Stored so that CancelAsync can go back the same way the page was opened.
        _useModalNavigation = parameters.GetValue<bool>(KnownNavigationParameters.UseModalNavigation);

        await base.OnNavigatedToNewAsync(parameters);
    }

    internal async Task GoNextAsync()
    {
        Busy = true;

        _keyboardHelper.HideKeyboard();

        if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            await PopupService.ShowInformationPopup(AppResources.NoInternetConnection);
            Busy = false;
            return;
        }

        // A login checks the code against the user; an invite, for a new account or a new care
        // record, against the invite.
        var result = _isFromLogin
            ? await AuthService.VerifyUserAsync(_userId, Code, GetCurrentCancellationToken())
            : await _signUpService.VerifyUserAsync(_inviteId, Code, GetCurrentCancellationToken());

        // Value is read only after Success and HasValue both hold. A call that succeeds but
        // reports Verified as false is treated the same as a failed call.
        if (!(result.Success && result.HasValue && result.Value.Verified))
        {
            ErrorText = AppResources.VerificationCodeIncorrect;
            EventTracker.SendEvent(AnalyticsEventType.VerifyNumberFailed);
            Busy = false;
            return;
        }

        // This is checked before _isFromLogin, so the care-record flag decides the route if both
        // flags are set.
        if (_isFromCareRecordAdd)
        {
            // The care-record page gets back the invite id and the checked code, and the modal
            // flag matches how it opened this page.
            var backParams = new NavigationParameters
            {
                { NavigationParams.InviteId, _inviteId },
                { NavigationParams.VerificationCode, Code },
                { KnownNavigationParameters.UseModalNavigation, true }
            };

            await Navigation.GoBackAsync(backParams);
        }
        else if (_isFromLogin)
        {
            // The absolute route resets the stack to the welcome page with CreatePinPage on top,
            // and IsNewLogin is passed on to it.
            await Navigation.NavigateAsync("/NavigationPage/WelcomePage/CreatePinPage", new NavigationParameters
            {
                { NavigationParams.IsNewLogin, true }
            });
        }
        else
        {
            // The invite id and the checked code are passed on to CreatePasswordPage.
            await Navigation.NavigateAsync("/NavigationPage/WelcomePage/CreatePasswordPage", new NavigationParameters
            {
                { NavigationParams.InviteId, _inviteId },
                { NavigationParams.VerificationCode, Code }
            });
        }

        // Reached after any of the three navigations, so Busy is cleared if this page is shown
        // again.
        Busy = false;
    }

    internal async Task CancelAsync()
    {
        Busy = true;

        // Goes back the way the page came: modally from account creation and care records.
        await Navigation.GoBackAsync(new NavigationParameters
        {
            { KnownNavigationParameters.UseModalNavigation, _useModalNavigation }
        });

        Busy = false;
    }
}
