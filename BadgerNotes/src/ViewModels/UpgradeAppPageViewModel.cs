using System.Threading.Tasks;
using BadgerNotes.Models;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels;

/// <summary>
/// Blocks the app when the server no longer supports this version: the only way on is the store.
/// While the page is shown IsOnAppUpgradePage is set, so a resume does not open it a second time.
/// </summary>
public class UpgradeAppPageViewModel : BaseExternalLinkViewModel
{
    private readonly IAppInfo _appInfo;

    public DelegateCommand UpgradeCommand { get; }

    public UpgradeAppPageViewModel(IBaseServiceContainer baseServiceContainer,
        ILogService logService,
        IAuthService authService,
        IAppInfo appInfo,
        IBrowser browser,
        IDeviceInfo deviceInfo,
        IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, browser, deviceInfo, analyticsLogger)
    {
        _appInfo = appInfo;

        // The store opens on this app's own page.
        UpgradeCommand = new DelegateCommand(async () => await InvokeAsync(() => OpenLink($"https://play.google.com/store/apps/details?id={_appInfo.PackageName}")))
            .ObservesCanExecute(() => CanExecute);
    }

    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        PreferencesService.Set(SettingsKeys.IsOnAppUpgradePage, true);

        await base.OnNavigatedToNewAsync(parameters);
    }

    public override void Destroy()
    {
        PreferencesService.Set(SettingsKeys.IsOnAppUpgradePage, false);

        base.Destroy();
    }
}
