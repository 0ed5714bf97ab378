using System;
using System.Threading.Tasks;
using BadgerNotes.Data.Services.Interfaces;
using BadgerNotes.Helpers;
using BadgerNotes.Migrations;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Microsoft.Maui.Networking;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Navigation;

namespace BadgerNotes.ViewModels;

/// <summary>
/// The splash shown while the app gets ready: the secure storage is migrated, the database opened,
/// the server chosen and the install's id made, then the app moves on to its entry page, or to the
/// upgrade page when the server no longer supports this version.
/// </summary>
public class LaunchPageViewModel : AppBaseViewModel
{
    private readonly IAppInstanceService _appInstanceService;
    private readonly IMigrateSecureStorageService _migrateSecureStorageService;
    private readonly IDatabaseContextService _databaseContextService;

    public LaunchPageViewModel(IBaseServiceContainer baseServiceContainer,
        ILogService logService,
        IAuthService authService,
        IAppInstanceService appInstanceService,
        IMigrateSecureStorageService migrateSecureStorageService,
        IDatabaseContextService databaseContextService,
        IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        _appInstanceService = appInstanceService;
        _migrateSecureStorageService = migrateSecureStorageService;
        _databaseContextService = databaseContextService;
    }

    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        await base.OnNavigatedToNewAsync(parameters);

        // The database password is one of the migrated items, so the migration runs before the
        // database is opened.
        await _migrateSecureStorageService.MigrateSecureStorageAsync();

        await _databaseContextService.OpenConnection();
        await _databaseContextService.InitialiseDatabase();

        // A server chosen earlier (stored as SERVER_CODE) is kept; a first start takes the one the
        // build names.
        var storedServerCode = await _appInstanceService.GetStoredServerCodeAsync();

        if (string.IsNullOrEmpty(storedServerCode))
        {
            await _appInstanceService.SetEnvironmentFromBuildConfigAsync();
        }
        else
        {
            await _appInstanceService.SetEnvironmentAsync(storedServerCode);
        }

        await _appInstanceService.CheckAndCreateAppInstanceIdAsync();

        // Offline the server's minimum version cannot be read, so the check only runs online, as
        // it does on resume.
        if (ConnectivityService.NetworkAccess == NetworkAccess.Internet)
        {
            try
            {
                if (await _appInstanceService.ForceUpgradeRequired())
                {
                    await Navigation.NavigateAsync("/UpgradeAppPage", new NavigationParameters { { "animated", false } });
                    return;
                }
            }
            catch (Exception e)
            {
                // A failed check is logged and the app starts as usual.
                await LogService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(), e);
            }
        }

        await Navigation.NavigateAsync(_appInstanceService.GetAppEntryPointPage());
    }
}
