using System.Threading.Tasks;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Enums;
using BadgerNotes.Models.Navigation;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Microsoft.Maui.Networking;
using Priderel.PatientPortal.ServiceModels.Http.HttpStatusCode;
using Priderel.PatientPortal.ServiceModels.IdentityProviders;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels.Auth;

/// <summary>
/// The last step of registering with NHS login: makes the account for the invite (kept in secure
/// storage by CreateAccountPage) with the refresh token NhsLoginRegisterPage kept, then the PIN is
/// set up.
/// </summary>
public class FinishAccountCreationPageViewModel : AppBaseViewModel
{
    private readonly ISignUpService _signUpService;
    private readonly IConfigurationRepository _configurationRepository;

    public FinishAccountCreationPageViewModel(
        IBaseServiceContainer baseServiceContainer,
        ILogService logService,
        IAuthService authService,
        ISignUpService signUpService,
        IConfigurationRepository configurationRepository,
        IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        _signUpService = signUpService;
        _configurationRepository = configurationRepository;

        CreateAccountCommand = new DelegateCommand(async () => await InvokeAsync(CreateAccountAsync))
            .ObservesCanExecute(() => CanExecute);
        CancelCommand = new DelegateCommand(async () => await InvokeAsync(CancelAsync))
            .ObservesCanExecute(() => CanExecute);
    }

    public DelegateCommand CreateAccountCommand { get; }

    public DelegateCommand CancelCommand { get; }

    /// <summary>
    /// Back from the error page with its error ("Close"), the registration is left as Cancel leaves
    /// it; "Try again" comes back to this page.
    /// </summary>
    public override async Task OnNavigatedToAsync(INavigationParameters parameters)
    {
        if (parameters.GetNavigationMode() == NavigationMode.Back && parameters.ContainsKey(NavigationParams.NhsLoginError))
        {
            await CancelAsync();
        }

        await base.OnNavigatedToAsync(parameters);
    }

    internal async Task CreateAccountAsync()
    {
        Busy = true;

        if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            await PopupService.ShowInformationPopup(AppResources.NoInternetConnection);
            Busy = false;
            return;
        }

        var refreshToken = await _configurationRepository.GetConfigurationAsync("REFRESH_TOKEN");

        var result = await _signUpService.CreateAccountAsync(refreshToken?.Value, GetCurrentCancellationToken());

        if (result.Success && result.HasValue)
        {
            // The session refresh signs in with NHS login from now on, with the token the server
            // gave back.
            await _configurationRepository.UpdateConfigurationAsync("REFRESH_TOKEN", result.Value.RefreshToken ?? refreshToken.Value);
            await _configurationRepository.UpdateConfigurationAsync("IDENTITY_PROVIDER_TYPE", IdentityProviderType.NhsLogin.ToString());

            var navigationParams = new NavigationParameters
            {
                { NavigationParams.IsFromRegistration, true }
            };

            Busy = false;

            await Navigation.NavigateAsync("/NavigationPage/WelcomePage/CreatePinPage", navigationParams);
            return;
        }

        // The server refuses NHS login details that don't match the invite's (InvalidDemographics).
        var errorParams = new NavigationParameters
        {
            { NavigationParams.NhsLoginError, result.Message == CustomHttpStatusCode.InvalidDemographics.ToString() ? NhsLoginError.DemographicsCheckFailed : NhsLoginError.RegistrationUnknownError },
            { "useModalNavigation", true }
        };

        Busy = false;

        await Navigation.NavigateAsync("NhsLoginErrorPage", errorParams);
    }

    /// <summary>
    /// Leaving here leaves the registration: the user starts again from the welcome page.
    /// </summary>
    internal async Task CancelAsync()
    {
        await Navigation.NavigateAsync("/NavigationPage/WelcomePage");
    }
}
