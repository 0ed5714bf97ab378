using System.Threading.Tasks;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Enums;
using BadgerNotes.Models.Navigation;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Navigation;

namespace BadgerNotes.ViewModels.Auth;

/// <summary>
/// Registers with NHS login, after the user chose it for their invite: NHS login's refresh token is
/// kept for FinishAccountCreationPage, which makes the account with it.
/// </summary>
public class NhsLoginRegisterPageViewModel : BaseNhsLoginViewModel
{
    private readonly IConfigurationRepository _configurationRepository;

    public NhsLoginRegisterPageViewModel(
        IBaseServiceContainer baseServiceContainer,
        ILogService logService,
        IAuthService authService,
        IHttpService httpService,
        IConfigurationRepository configurationRepository,
        IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, httpService, analyticsLogger, "NhsLogin/Register")
    {
        _configurationRepository = configurationRepository;

        Title = AppResources.NhsLoginRegisterTitle;
    }

    /// <summary>
    /// NHS login's addresses, matched by suffix: the user sent proof of identity (the P9 checks) or
    /// is waiting for it to be checked, or declined to share their details with the app.
    /// </summary>
    public string NhsLoginP9ChecksSubmitted { get; } = "NhsLogin/P9ChecksSubmitted";

    public string NhsLoginAwaitingP9Checks { get; } = "NhsLogin/AwaitingP9Checks";

    public string NhsLoginNoConsentGivenRedirectUri { get; } = "NhsLogin/NoConsentGiven";

    public Task ParseLoginDetailsAsync(WebView webView) => InvokeAsync(async () =>
    {
        Busy = true;

        var (refreshToken, _) = await ReadLoginDetailsAsync(webView);

        if (refreshToken == null)
        {
            await ShowErrorPageAsync(NhsLoginError.RegistrationUnknownError);
            return;
        }

        await _configurationRepository.UpdateConfigurationAsync("REFRESH_TOKEN", refreshToken);

        var navigationParams = new NavigationParameters
        {
            { NavigationParams.IsFromNhsLoginRegisterPage, true },
            { "useModalNavigation", true }
        };

        Busy = false;

        await Navigation.NavigateAsync("FinishAccountCreationPage", navigationParams);
    });

    /// <summary>
    /// The account can only be made once NHS login has checked the user's identity, so the user is
    /// told and leaves registration until then.
    /// </summary>
    public void UserAppliedToUpgradeToP9()
    {
        DeviceService.BeginInvokeOnMainThread(async () => await InvokeAsync(async () =>
        {
            await PopupService.ShowInformationPopup(AppResources.NhsLoginP9ChecksPending);

            await CancelAsync();
        }));
    }
}
