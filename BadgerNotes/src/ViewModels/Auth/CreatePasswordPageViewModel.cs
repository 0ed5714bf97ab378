/*
 * Collects a password and its retype, checks that they match and that the device is online, then
 * asks the sign-up service to create the account for the invite id and verification code handed
 * over in navigation. On success the stack is rebuilt to end at CreatePinPage, flagged as coming
 * from registration. On failure a general error is shown and an analytics event is sent. Editing
 * either field clears ErrorText and re-evaluates NextEnabled, which the Next command observes.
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
/// The last step of creating an account from an invite: the password, typed twice, makes the
/// account; the user then chooses a PIN.
/// </summary>
public class CreatePasswordPageViewModel : AppBaseViewModel
{
    private readonly ISignUpService _signUpService;
    private readonly IKeyboardHelper _keyboardHelper;

    private string _password = string.Empty;
    private string _retypedPassword = string.Empty;
    private string _errorText = string.Empty;
    private Guid _inviteId;
    private string _verificationCode;

    /// <summary>
    /// Next is offered only when both boxes hold text; whether they match is checked later, in
    /// GoNextAsync.
    /// </summary>
    public bool NextEnabled => !string.IsNullOrEmpty(Password) && !string.IsNullOrEmpty(RetypedPassword);

    public bool HasErrorText => !string.IsNullOrWhiteSpace(ErrorText);

    public string Password
    {
        get => _password;
        set
        {
            // Any assignment clears the previous error, even one that leaves the value unchanged.
            ErrorText = string.Empty;
            // Null is stored as empty. Raising NextEnabled lets the Next command, which observes
            // that property, ask again whether it can run.
            if (SetProperty(ref _password, value ?? string.Empty))
                RaisePropertyChanged(nameof(NextEnabled));
        }
    }

    public string RetypedPassword
    {
        get => _retypedPassword;
        set
        {
            ErrorText = string.Empty;
            if (SetProperty(ref _retypedPassword, value ?? string.Empty))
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

    public CreatePasswordPageViewModel(IBaseServiceContainer baseServiceContainer,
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
        // Both values come from the previous page and are kept only for the CreateAccountAsync
        // call below.
        _inviteId = parameters.GetValue<Guid>(NavigationParams.InviteId);
        _verificationCode = parameters.GetValue<string>(NavigationParams.VerificationCode);

        await base.OnNavigatedToNewAsync(parameters);
    }

    internal async Task GoNextAsync()
    {
        Busy = true;

        _keyboardHelper.HideKeyboard();

        // The match check needs no network, so a mismatch is reported even when offline.
        if (Password != RetypedPassword)
        {
            ErrorText = AppResources.PasswordNotMatch;
            Busy = false;
            return;
        }

        if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            await PopupService.ShowInformationPopup(AppResources.NoInternetConnection);
            Busy = false;
            return;
        }

        var result = await _signUpService.CreateAccountAsync(_inviteId, _verificationCode, Password, RetypedPassword, GetCurrentCancellationToken());

        // The call must succeed and also return a value; a success without a value takes the
        // failure branch.
        if (result.Success && result.HasValue)
        {
            // The leading slash rebuilds the stack as NavigationPage, WelcomePage, CreatePinPage,
            // so going back from the PIN page lands on the welcome page rather than here.
            // CreatePinPage reads IsFromRegistration when it is first shown.
            await Navigation.NavigateAsync("/NavigationPage/WelcomePage/CreatePinPage", new NavigationParameters
            {
                { NavigationParams.IsFromRegistration, true }
            });
        }
        else
        {
            // The server's reason (a password it refuses, a used invite) is not shown as such.
            ErrorText = AppResources.CreateAccountFailed;
            EventTracker.SendEvent(AnalyticsEventType.CreateAccountFailed);
        }

        Busy = false;
    }

    internal async Task CancelAsync()
    {
        Busy = true;

        await Navigation.GoBackAsync();

        Busy = false;
    }
}
