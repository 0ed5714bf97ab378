using System.Threading.Tasks;
using BadgerNotes.Models.Navigation;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels.Auth;

/// <summary>
/// For an NHS login account, details such as the password are changed in NHS login's settings, not
/// in the app: the page says how, the last step being the one the caller gives (e.g. the settings
/// page's AppResources.NhsLoginChangePassword), and opens those settings in the browser.
/// </summary>
public class NhsLoginChangeDetailsPageViewModel : BaseExternalLinkViewModel
{
    private readonly IAppInstanceService _appInstanceService;

    private string _lastInstructionStep;

    public NhsLoginChangeDetailsPageViewModel(
        IBaseServiceContainer baseServiceContainer,
        ILogService logService,
        IAuthService authService,
        IBrowser browser,
        IDeviceInfo deviceInfo,
        IAppInstanceService appInstanceService,
        IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, browser, deviceInfo, analyticsLogger)
    {
        _appInstanceService = appInstanceService;

        NavigateToNhsLoginWebsiteCommand = new DelegateCommand(async () => await InvokeAsync(NavigateToNhsLoginWebsiteAsync))
            .ObservesCanExecute(() => CanExecute);
        CancelCommand = new DelegateCommand(async () => await InvokeAsync(() => Navigation.GoBackAsync(new NavigationParameters { { "useModalNavigation", true } })))
            .ObservesCanExecute(() => CanExecute);
    }

    public DelegateCommand NavigateToNhsLoginWebsiteCommand { get; }

    public DelegateCommand CancelCommand { get; }

    public string PageTitle => AppResources.NhsLoginChangeDetailsTitle;

    public string PageSubtitle => AppResources.NhsLoginChangeDetailsSubtitle;

    public string LastInstructionStep
    {
        get => _lastInstructionStep;
        set => SetProperty(ref _lastInstructionStep, value);
    }

    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        LastInstructionStep = parameters.GetValue<string>(NavigationParams.NhsLoginChangeDetails);

        await base.OnNavigatedToNewAsync(parameters);
    }

    /// <summary>
    /// The live environment uses NHS login's settings site, every other one its test site, as the
    /// demographic check does.
    /// </summary>
    internal async Task NavigateToNhsLoginWebsiteAsync()
    {
        var isLive = await _appInstanceService.IsUKLiveEnvironmentAsync();

        await OpenLink(isLive ? "https://settings.login.nhs.uk/login-details" : "https://settings.aos.signin.nhs.uk/login-details");
    }
}
