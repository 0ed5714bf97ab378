using System;
using System.Net;
using System.Threading.Tasks;
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Enums;
using BadgerNotes.Models;
using BadgerNotes.Models.Auth;
using BadgerNotes.Models.Navigation;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.PatientPortal.ServiceModels.IdentityProviders;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Navigation;

namespace BadgerNotes.ViewModels.Auth;

/// <summary>
/// Signs in with NHS login: from the login page on a phone with no account yet, and as the
/// re-authentication the app asks for when the NHS login session has ended (RequiresReauthentication,
/// on a phone whose PIN is set up). The refresh token the NHS login page gives is stored and the
/// session is refreshed with it, as every later session refresh does.
/// </summary>
public class NhsLoginPageViewModel : BaseNhsLoginViewModel
{
    private readonly IConfigurationRepository _configurationRepository;
    private readonly IMobileUserRepository _mobileUserRepository;
    private readonly ILogOutService _logOutService;

    public NhsLoginPageViewModel(
        IBaseServiceContainer baseServiceContainer,
        ILogService logService,
        IAuthService authService,
        IHttpService httpService,
        IConfigurationRepository configurationRepository,
        IMobileUserRepository mobileUserRepository,
        ILogOutService logOutService,
        IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, httpService, analyticsLogger, "NhsLogin/Login")
    {
        _configurationRepository = configurationRepository;
        _mobileUserRepository = mobileUserRepository;
        _logOutService = logOutService;

        CancelButtonText = AppResources.Cancel;
    }

    public string CancelButtonText { get; }

    /// <summary>
    /// Matched by suffix: the server's failed address, which shows the error.
    /// </summary>
    public string NhsLoginFailedRedirectUri { get; } = "NhsLogin/Failed";

    public Task ParseLoginDetailsAsync(WebView webView) => InvokeAsync(async () =>
    {
        Busy = true;

        var (refreshToken, userId) = await ReadLoginDetailsAsync(webView);

        if (refreshToken == null || userId == Guid.Empty)
        {
            await ShowErrorPageAsync(NhsLoginError.LoginUnknownError);
            return;
        }

        // A phone with no user yet stores the one NHS login names; a signed-in user is kept, so
        // another person's NHS login fails the refresh below instead of taking their place.
        if (await AuthService.GetCurrentUserCredentials() == null)
        {
            await _mobileUserRepository.SetCurrentUser(new MobileUser { Id = userId.ToString() });
        }

        await _configurationRepository.UpdateConfigurationAsync("REFRESH_TOKEN", refreshToken);
        await _configurationRepository.UpdateConfigurationAsync("IDENTITY_PROVIDER_TYPE", IdentityProviderType.NhsLogin.ToString());

        RefreshSessionResult session;

        // The refresh throws when the server refuses the token for this user.
        try
        {
            session = await AuthService.RefreshSession(GetCurrentCancellationToken());
        }
        catch (WebException)
        {
            session = new RefreshSessionResult(false);
        }

        if (!session.Success)
        {
            await ShowErrorPageAsync(NhsLoginError.LoginUnknownError);
            return;
        }

        PreferencesService.Remove(SettingsKeys.RequiresReauthentication);

        string route;
        var navigationParams = new NavigationParameters();

        // Re-authenticated, the PIN still opens the app; a new sign-in checks the details NHS
        // login holds against the account's, then sets up the PIN.
        if (PreferencesService.Get(SettingsKeys.IsPinSetup, false))
        {
            route = "/EnterPinPage";
        }
        else if (session.IsDemographicDriftDetected)
        {
            route = "/DemographicDriftCheckPage";
            navigationParams.Add(NavigationParams.NhsDemographicDriftDetails, session.DemographicDriftDetails);
        }
        else
        {
            route = "/NavigationPage/WelcomePage/CreatePinPage";
            navigationParams.Add(NavigationParams.IsNewLogin, true);
        }

        Busy = false;

        await Navigation.NavigateAsync(route, navigationParams);
    });

    /// <summary>
    /// The failed page names the NhsLoginError; any other text is an unknown login error.
    /// </summary>
    public Task ParseErrorPageAsync(WebView webView) => InvokeAsync(async () =>
    {
        var error = await ReadElementTextAsync(webView, "error");

        await ShowErrorPageAsync(Enum.TryParse(error, out NhsLoginError nhsLoginError) && Enum.IsDefined(nhsLoginError)
            ? nhsLoginError
            : NhsLoginError.LoginUnknownError);
    });

    /// <summary>
    /// While re-authenticating (the PIN is set up) the app can't go on without NHS login, so leaving
    /// ends the session, as a forced logout does; otherwise the user goes back.
    /// </summary>
    protected override async Task CancelAsync()
    {
        if (PreferencesService.Get(SettingsKeys.IsPinSetup, false))
        {
            await _logOutService.EndSession();

            await Navigation.NavigateAsync("/NavigationPage/WelcomePage");
        }
        else
        {
            await base.CancelAsync();
        }
    }
}
