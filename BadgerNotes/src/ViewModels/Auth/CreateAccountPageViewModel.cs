/*
 * Backs the account-creation screen: the user enters an email and a signup code, and the next
 * command validates them, calls the sign-up service and routes to one of three places. Those are
 * an account-exists popup, identity provider selection, or sending a verification code before
 * moving to the number verification page. The email and code setters raise NextEnabled, which the
 * next command observes together with CanExecute, so the command is enabled only while both fields
 * hold non-blank text. Busy is set at the start of each command and cleared on every exit path of
 * the next flow.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BadgerNotes.Helpers;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.PatientPortal.ServiceModels.IdentityProviders;
using Priderel.Shared.Mobile.Framework.EventTracker.Enums;
using Priderel.Shared.Mobile.Framework.Helpers;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;

namespace BadgerNotes.ViewModels.Auth;

public class CreateAccountPageViewModel : AppBaseViewModel
{
    private readonly IKeyboardHelper _keyboardHelper;
    private readonly ISignUpService _signUpService;

    private string _email = string.Empty;
    private string _signupCode = string.Empty;
    private string _errorText = string.Empty;
    
    public bool NextEnabled => !string.IsNullOrWhiteSpace(Email) && !string.IsNullOrWhiteSpace(SignupCode);

    public bool HasErrorText => !string.IsNullOrWhiteSpace(ErrorText);
    
    public DelegateCommand NextCommand { get; }
    
    public DelegateCommand CancelCommand { get; }
    
    public string Email
    {
        get => _email;
        set
        {
            ErrorText = string.Empty;
            if (SetProperty(ref _email, value.Trim()))
            
            RaisePropertyChanged(nameof(NextEnabled));
        }
    }

    public string SignupCode
    {
        get => _signupCode;
        set
        {
            // Unlike Email, the code is stored untrimmed and editing it leaves any current error
            // text in place.
            if (SetProperty(ref _signupCode, value))
            
            RaisePropertyChanged(nameof(NextEnabled));
        }
    }

    public string ErrorText
    {
        get => _errorText;
        set
        {
            // HasErrorText is derived, so it needs its own change notification whenever the text
            // actually changes.
            if (SetProperty(ref _errorText, value))
            
            RaisePropertyChanged(nameof(HasErrorText));
        }
    }
    
    public CreateAccountPageViewModel(
        IBaseServiceContainer baseServiceContainer, 
        ILogService logService,
        Services.Core.Interfaces.IAuthService authService,
        IKeyboardHelper keyboardHelper,
        ISignUpService signUpService,
        IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        _keyboardHelper = keyboardHelper;
        _signUpService = signUpService;

        // The next command can run only when both NextEnabled and CanExecute are true. The
        // observed properties make the command re-query that condition whenever either raises a
        // change.
        NextCommand = new DelegateCommand(async () =>
        {
            await GoNextAsync();
        }, 
        () => NextEnabled && CanExecute)
        .ObservesProperty(() => NextEnabled)
        .ObservesProperty(()=> CanExecute);
        
        // Cancel depends only on CanExecute and ignores whether the fields are filled.
        CancelCommand = new DelegateCommand(async () =>
        {
            await CancelAsync();
        }).ObservesCanExecute(()=> CanExecute);
    }
    
    public override void Initialize(INavigationParameters parameters)
    {
        base.Initialize(parameters);

        Busy = false;
    }
    
    public override async Task OnNavigatedToAsync(INavigationParameters parameters)
    {
        string redirectUri = null;
        
        // An optional pageRedirect parameter sends the user straight on to that page modally,
        // before the base navigation handling runs.
        if(parameters.ContainsKey("pageRedirect"))
        {
            redirectUri = (string)parameters["pageRedirect"];
        }
        
        if (!Equals(redirectUri, null))
        {
            var navigationParams = new NavigationParameters
            {
                { "useModalNavigation", true }
            };
            
            await Navigation.NavigateAsync(redirectUri, navigationParams);
        }
        
        await base.OnNavigatedToAsync(parameters);
    }
    
    /// <summary>
    /// Runs the sign-up flow. Every path must end with Busy false, so each early return resets it
    /// itself, because returning skips the final reset.
    /// </summary>
    internal async Task GoNextAsync()
    {
        Busy = true;
        
        _keyboardHelper.HideKeyboard();
        
        ErrorText = string.Empty;
        
        // An invalid email stops here with an error, and the service is never called.
        if(!Validation.IsEmailValid(Email))
        {
            ErrorText = AppResources.InvalidEmail;
        }
        else
        {
            try
            {
                // Without internet access the user gets a popup and the flow ends before any
                // analytics event or service call.
                if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
                {
                    DeviceService.BeginInvokeOnMainThread(async () => await PopupService.ShowInformationPopup(AppResources.NoInternetConnection));
                    Busy = false;
                    return;
                }
                
                EventTracker.SendEvent(AnalyticsEventType.VerificationProcessStarted);

                var signUpResponse = await _signUpService.SignUpAsync(Email, SignupCode, GetCurrentCancellationToken());

                // Both Success and HasValue are required. A successful response without a value is
                // treated the same as a failure.
                if (signUpResponse.Success && signUpResponse.HasValue)
                {
                    var signUp = signUpResponse.Value;

                    // An existing account opens a modal popup instead of continuing registration.
                    if (signUp.UserHasAccount)
                    {
                        var navigationParams = new NavigationParameters
                        {
                            { "useModalNavigation", true }
                        };
                        
                        await Navigation.NavigateAsync("AccountExistsPopup", navigationParams);
                        
                        Busy = false;
                        return;
                    }

                    var inviteId = signUp.InviteId;
                    // A null provider list is treated like an empty one and falls through to
                    // standard registration. Only NhsLogin routes to provider selection.
                    if (signUp.EnabledExternalIdentityProviderTypes != null && signUp.EnabledExternalIdentityProviderTypes.Contains(IdentityProviderType.NhsLogin))
                    {
                        // This dispatch is not awaited, so GoNextAsync carries on and clears Busy
                        // without waiting for the storage write or the navigation to finish.
                        DeviceService.BeginInvokeOnMainThread(async () =>
                        {
                            // The invite id is also kept in secure storage under "InviteId", in
                            // addition to being passed as a navigation parameter.
                            await SecureStorage.SetAsync("InviteId", signUp.InviteId.ToString());
                            var navigationParams = new NavigationParameters
                            {
                                { "email", Email },
                                { "signUpCode", SignupCode },
                                { "inviteId", inviteId },
                                { "useModalNavigation", true },
                                { "animated", false}
                            };
                        
                            await Navigation.NavigateAsync("IdentityProviderSelectionPage", navigationParams).ConfigureAwait(false);
                        });
                    }
                    else
                    {
                        await RegisterWithStandardAccountAsync(inviteId);
                    }
                }
                else
                {
                    ErrorText = AppResources.SignUpFailed;
                    EventTracker.SendEvent(AnalyticsEventType.SingUpFailed);
                }
            }
            catch (Exception e)
            {
                // Only an exception message of exactly "Internal Server Error" maps to the server
                // error text. Any other exception shows the unknown error text, and its message is
                // logged and sent with the failure event.
                ErrorText = e.Message == "Internal Server Error" ? AppResources.LoginServerError : AppResources.LoginUnknownError;
                await LogService.LogExceptionAsync(this.GetCurrentMethod(), e, false);
                EventTracker.SendEvent(AnalyticsEventType.SingUpFailed, new Dictionary<string, string>(){{"Message", e.Message}});
            }
        }
        
        Busy = false;
    }

    /// <summary>
    /// Sends a verification code for the same email and code. Registration continues only when a
    /// result comes back with Sent set to true.
    /// </summary>
    private async Task RegisterWithStandardAccountAsync(Guid inviteId)
        {
            var verificationCodeSendResult = await _signUpService.SendVerificationCode(Email, SignupCode, GetCurrentCancellationToken());

            // The property pattern also rejects a null result, so both null and Sent false land in
            // the failure branch.
            if (verificationCodeSendResult is { Sent: true })
            {
                var navParams = new NavigationParameters
                {
                    { "inviteId", inviteId },
                    { "isFromLogin", false },
                    { "useModalNavigation", true },
                    { "animated", false}
                };
                
                // The leading slash makes this an absolute Prism path, so the navigation stack is
                // rebuilt as NavigationPage, WelcomePage, VerifyNumberPage.
                DeviceService.BeginInvokeOnMainThread(async () => await Navigation.NavigateAsync(@"/NavigationPage/WelcomePage/VerifyNumberPage", navParams).ConfigureAwait(false));
            }
            else
            {
                ErrorText = AppResources.CreateAccountFailed;
                EventTracker.SendEvent(AnalyticsEventType.CreateAccountFailed);

                // The logged exception's message tells a null response apart from an unsent code.
                Logger.Error(this.GetCurrentMethod(), verificationCodeSendResult == null ? new Exception("Send verification code failed - response was null") : new Exception("Send verification code failed - Sent is false."));
            }
        }
    
    internal async Task CancelAsync()
    {
        Busy = true;

        var navigationParams = new NavigationParameters
        {
            { "useModalNavigation", true }
        };
        
        // Busy is cleared only after the back navigation completes.
        await Navigation.GoBackAsync(navigationParams).ConfigureAwait(false);
        
        Busy = false;
    }
}
