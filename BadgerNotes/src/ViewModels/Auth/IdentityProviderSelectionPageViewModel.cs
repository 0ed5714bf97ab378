using System;
using System.Threading.Tasks;
using BadgerNotes.Models.Navigation;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Microsoft.Maui.Networking;
using Priderel.PatientPortal.ServiceModels.IdentityProviders;
using Priderel.PatientPortal.ServiceModels.Log.RegistrationJourney;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels.Auth;

/// <summary>
/// Where an invite that allows NHS login lets the user choose how to register: with NHS login, or
/// with a standard account (e-mail and password, after a verification code). The choice is recorded
/// against the invite's registration journey first.
/// </summary>
public class IdentityProviderSelectionPageViewModel : AppBaseViewModel
{
    private readonly ISignUpService _signUpService;

    private string _email;
    private string _signUpCode;
    private Guid _inviteId;

    public IdentityProviderSelectionPageViewModel(
        IBaseServiceContainer baseServiceContainer,
        ILogService logService,
        IAuthService authService,
        ISignUpService signUpService,
        IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        _signUpService = signUpService;

        NhsLoginRegisterCommand = new DelegateCommand(async () => await InvokeAsync(RegisterWithNhsLoginAsync))
            .ObservesCanExecute(() => CanExecute);
        StandardAccountRegisterCommand = new DelegateCommand(async () => await InvokeAsync(RegisterWithStandardAccountAsync))
            .ObservesCanExecute(() => CanExecute);
        CancelCommand = new DelegateCommand(async () => await InvokeAsync(CancelAsync))
            .ObservesCanExecute(() => CanExecute);
    }

    public DelegateCommand NhsLoginRegisterCommand { get; }

    public DelegateCommand StandardAccountRegisterCommand { get; }

    public DelegateCommand CancelCommand { get; }

    /// <summary>
    /// CreateAccountPage gives the invite's e-mail, sign-up code and id.
    /// </summary>
    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        _email = parameters.GetValue<string>(NavigationParams.Email);
        _signUpCode = parameters.GetValue<string>(NavigationParams.SignUpCode);
        _inviteId = parameters.GetValue<Guid>(NavigationParams.InviteId);

        await base.OnNavigatedToNewAsync(parameters);
    }

    /// <summary>
    /// NHS login is only for GP practices in England, which the popup asks about before the NHS
    /// login page opens.
    /// </summary>
    internal async Task RegisterWithNhsLoginAsync()
    {
        if (!await SetIdentityProviderTypeAsync(IdentityProviderType.NhsLogin))
        {
            return;
        }

        var navigationParams = new NavigationParameters
        {
            { NavigationParams.IsFromIdentityProviderSelection, true }
        };

        await Navigation.NavigateAsync("ConfirmGpLocationPopup", navigationParams);
    }

    internal async Task RegisterWithStandardAccountAsync()
    {
        if (!await SetIdentityProviderTypeAsync(IdentityProviderType.Standard))
        {
            return;
        }

        Busy = true;

        var verificationCodeSendResult = await _signUpService.SendVerificationCode(_email, _signUpCode, GetCurrentCancellationToken());

        Busy = false;

        if (verificationCodeSendResult is { Sent: true })
        {
            var navigationParams = new NavigationParameters
            {
                { NavigationParams.InviteId, _inviteId },
                { NavigationParams.IsFromLogin, false },
                { "useModalNavigation", true },
                { "animated", false }
            };

            // As CreateAccountPage does, the verification page replaces the stack above the
            // welcome page.
            await Navigation.NavigateAsync("/NavigationPage/WelcomePage/VerifyNumberPage", navigationParams);
        }
        else
        {
            await PopupService.ShowInformationPopup(AppResources.CreateAccountFailed);
        }
    }

    /// <summary>
    /// Records the choice for the invite; nothing is sent while offline.
    /// </summary>
    private async Task<bool> SetIdentityProviderTypeAsync(IdentityProviderType identityProviderType)
    {
        if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            await PopupService.ShowInformationPopup(AppResources.NoInternetConnection);
            return false;
        }

        Busy = true;

        await _signUpService.SetRegistrationJourneyExternalIdentityProviderTypeAsync(new IdentityProviderTypeSelection(_inviteId, identityProviderType), GetCurrentCancellationToken());

        Busy = false;

        return true;
    }

    internal async Task CancelAsync()
    {
        var navigationParams = new NavigationParameters
        {
            { "useModalNavigation", true }
        };

        await Navigation.GoBackAsync(navigationParams);
    }
}
