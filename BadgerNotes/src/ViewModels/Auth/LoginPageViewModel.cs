/*
 * Drives the e-mail and password login page. The fields feed NextEnabled, which gates NextCommand.
 * GoNextAsync then validates the e-mail, checks the network, runs the form login and asks for a
 * verification code; when one is sent it moves to VerifyNumberPage with the returned user id. Each
 * failure stops there, sets ErrorText or shows a popup, and clears Busy. On arrival the page reads
 * an optional redirect for Cancel and shows the NHS login button only for UK environments. A logo
 * tap can switch the server on development or test builds, and the button's visibility is then
 * worked out again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using BadgerNotes.Enums;
using BadgerNotes.Helpers;
using BadgerNotes.Models.Navigation;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Priderel.Shared.Mobile.Framework.Helpers;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Priderel.Shared.Mobile.Framework.Popup.Enums;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels.Auth;

/// <summary>
/// Log in with e-mail and password: the details are checked by a form login, then a verification
/// code is sent and the user goes on to enter it.
/// </summary>
public class LoginPageViewModel : BaseExternalLinkViewModel
{
    private readonly IAppInstanceService _appInstanceService;
    private readonly IKeyboardHelper _keyboardHelper;

    private string _email = string.Empty;
    private string _password = string.Empty;
    private string _errorText = string.Empty;
    private bool _hideNhsLoginButton;
    /// <summary>
    /// Route that Cancel goes to instead of going back; when it is null or empty, Cancel does a
    /// plain back navigation.
    /// </summary>
    private string _pageRedirect;

    /// <summary>
    /// Email is trimmed in its setter but the password is not, so a password of only spaces still
    /// enables Next while an e-mail of only spaces does not.
    /// </summary>
    public bool NextEnabled => !string.IsNullOrWhiteSpace(Email) && !string.IsNullOrEmpty(Password);

    public bool HasErrorText => !string.IsNullOrWhiteSpace(ErrorText);

    public string VersionInformation => _appInstanceService.VersionInformation;

    public string Email
    {
        get => _email;
        set
        {
            // Any edit clears the previous error first, so the message goes away as soon as the
            // user types.
            ErrorText = string.Empty;
            if (SetProperty(ref _email, value?.Trim() ?? string.Empty))
                RaisePropertyChanged(nameof(NextEnabled));
        }
    }

    public string Password
    {
        get => _password;
        set
        {
            ErrorText = string.Empty;
            if (SetProperty(ref _password, value ?? string.Empty))
                RaisePropertyChanged(nameof(NextEnabled));
        }
    }

    public string ErrorText
    {
        get => _errorText;
        set
        {
            // HasErrorText is derived from ErrorText, so it is raised again whenever the text
            // changes.
            if (SetProperty(ref _errorText, value))
                RaisePropertyChanged(nameof(HasErrorText));
        }
    }

    /// <summary>
    /// NHS login serves England only, so it is hidden on the New Zealand servers.
    /// </summary>
    public bool HideNhsLoginButton
    {
        get => _hideNhsLoginButton;
        set => SetProperty(ref _hideNhsLoginButton, value);
    }

    public DelegateCommand NextCommand { get; }

    public DelegateCommand CancelCommand { get; }

    public DelegateCommand ForgotPasswordCommand { get; }

    public DelegateCommand NhsLoginCommand { get; }

    public DelegateCommand EnvironmentSwitchCommand { get; }

    public LoginPageViewModel(IBaseServiceContainer baseServiceContainer,
        ILogService logService,
        IAuthService authService,
        IAppInstanceService appInstanceService,
        IKeyboardHelper keyboardHelper,
        IBrowser browser,
        IDeviceInfo deviceInfo,
        IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, browser, deviceInfo, analyticsLogger)
    {
        _appInstanceService = appInstanceService;
        _keyboardHelper = keyboardHelper;

        // NextCommand depends on two values, so it observes both to refresh its can-execute state;
        // the other commands follow CanExecute alone.
        NextCommand = new DelegateCommand(async () => await InvokeAsync(GoNextAsync), () => NextEnabled && CanExecute)
            .ObservesProperty(() => NextEnabled)
            .ObservesProperty(() => CanExecute);
        CancelCommand = new DelegateCommand(async () => await InvokeAsync(CancelAsync))
            .ObservesCanExecute(() => CanExecute);
        ForgotPasswordCommand = new DelegateCommand(async () => await InvokeAsync(() => OpenLink(AuthService.GetPasswordUrl())))
            .ObservesCanExecute(() => CanExecute);
        NhsLoginCommand = new DelegateCommand(async () => await InvokeAsync(NhsLoginAsync))
            .ObservesCanExecute(() => CanExecute);
        EnvironmentSwitchCommand = new DelegateCommand(async () => await InvokeAsync(SwitchEnvironmentAsync))
            .ObservesCanExecute(() => CanExecute);
    }

    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        // After a forced logout there is no page behind this one; Cancel goes to this page instead.
        _pageRedirect = parameters.GetValue<string>(NavigationParams.PageRedirect);

        // Any country other than UK hides the button.
        HideNhsLoginButton = await _appInstanceService.GetEnvironmentCountry() != EnvironmentCountry.UK;

        await base.OnNavigatedToNewAsync(parameters);
    }

    internal async Task GoNextAsync()
    {
        // Busy stays true through the whole attempt. Each early return resets it itself, and the
        // last line resets it after navigation or after a handled WebException.
        Busy = true;

        _keyboardHelper.HideKeyboard();

        ErrorText = string.Empty;

        // The format check runs before the network check, so a malformed e-mail is reported even
        // when offline.
        if (!Validation.IsEmailValid(Email))
        {
            ErrorText = AppResources.InvalidEmail;
            Busy = false;
            return;
        }

        if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            await PopupService.ShowInformationPopup(AppResources.NoInternetConnection);
            Busy = false;
            return;
        }

        try
        {
            // The form login checks the details and gives the session; the code sent next is the
            // second factor.
            if (!await AuthService.LogIn(Email, Password, GetCurrentCancellationToken()))
            {
                // A false result means the details were refused, not that the server failed, so it
                // shows LoginFailed and no code is sent.
                ErrorText = AppResources.LoginFailed;
                Busy = false;
                return;
            }

            var sent = await AuthService.SendVerificationCode(Email, Password, GetCurrentCancellationToken());

            // The pattern fails both for a null result and for one whose Sent is false.
            if (sent is not { Sent: true })
            {
                ErrorText = AppResources.LoginFailed;
                Busy = false;
                return;
            }

            // IsFromLogin makes VerifyNumberPage check the code against this user id rather than
            // against an invite.
            var navigationParams = new NavigationParameters
            {
                { NavigationParams.UserId, sent.UserId },
                { NavigationParams.IsFromLogin, true }
            };

            // The absolute route rebuilds the stack as NavigationPage, WelcomePage,
            // VerifyNumberPage, so the login page is not left behind the code page.
            await Navigation.NavigateAsync("/NavigationPage/WelcomePage/VerifyNumberPage", navigationParams);
        }
        catch (WebException e)
        {
            // The form login names the account states it refuses; anything else is a server fault.
            ErrorText = e.Message switch
            {
                "UserAccountIsDisabled" => AppResources.LoginAccountDisabled,
                "UserAccountRequiresPasswordReset" => AppResources.LoginPasswordResetRequired,
                "Internal Server Error" => AppResources.LoginServerError,
                _ => AppResources.LoginUnknownError
            };
            // The mapped message is set first; logging follows and does not change it.
            await LogService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(), e);
        }

        Busy = false;
    }

    internal async Task CancelAsync()
    {
        Busy = true;

        // Set only when the page was opened with PageRedirect.
        if (string.IsNullOrEmpty(_pageRedirect))
        {
            await Navigation.GoBackAsync();
        }
        else
        {
            await Navigation.NavigateAsync(_pageRedirect);
        }

        Busy = false;
    }

    internal async Task NhsLoginAsync()
    {
        Busy = true;

        // NHS login serves GP practices in England only: the popup asks first, then opens NhsLoginPage.
        await Navigation.NavigateAsync("ConfirmGpLocationPopup");

        Busy = false;
    }

    /// <summary>
    /// A tap on the logo lets testers move a development or test build to another server; live
    /// builds keep theirs.
    /// </summary>
    internal async Task SwitchEnvironmentAsync()
    {
        // Any environment that is neither development nor test returns here before the picker is
        // shown.
        if (!await _appInstanceService.IsDevEnvironmentAsync() && !await _appInstanceService.IsTestEnvironmentAsync())
        {
            return;
        }

        var current = await _appInstanceService.GetStoredServerCodeAsync();
        // The environment keys are the choices, with the stored server code preselected.
        var chosen = await PopupService.ShowPickerPopup(_appInstanceService.Environments.Keys, new[] { current },
            mode: PickerMode.SingleSelect);

        // Nothing changes when the picker returns null or nothing, or when the same code is picked
        // again.
        if (chosen?.FirstOrDefault() is string serverCode && serverCode != current)
        {
            await _appInstanceService.SetEnvironmentAsync(serverCode);
            // A different server can belong to another country, so the NHS button's visibility is
            // worked out again.
            HideNhsLoginButton = await _appInstanceService.GetEnvironmentCountry() != EnvironmentCountry.UK;
        }
    }
}
