using System.Threading.Tasks;
using BadgerNotes.Models;
using BadgerNotes.Services.Core.Interfaces;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;

namespace BadgerNotes.ViewModels.BaseViewModels;

/// <summary>
/// Base of the pages that show a link to a web page outside the app and open it in the system
/// browser.
/// </summary>
public class BaseExternalLinkViewModel : AppBaseViewModel
{
    private readonly IBrowser _browser;

    private readonly IDeviceInfo _deviceInfo;

    public BaseExternalLinkViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService, IAuthService authService, IBrowser browser, IDeviceInfo deviceInfo, IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        _browser = browser;
        _deviceInfo = deviceInfo;
    }

    /// <summary>
    /// On Android the browser is another activity, so OutofProcessActivity is set first: the
    /// return from it (App.OnResume) then skips the upgrade and PIN checks. A failure to open the
    /// browser clears the flag again and reaches the caller, whose InvokeAsync reports it.
    /// </summary>
    protected async Task OpenLink(string url)
    {
        if (_deviceInfo.Platform == DevicePlatform.Android)
        {
            PreferencesService.Set(SettingsKeys.OutofProcessActivity, true);
        }

        try
        {
            await _browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
        }
        catch
        {
            PreferencesService.Set(SettingsKeys.OutofProcessActivity, false);
            throw;
        }
    }
}
