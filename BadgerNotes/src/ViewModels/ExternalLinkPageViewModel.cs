/*
 * Backs a page that opens an external website in the system browser. Arriving with "gpAccess" sets
 * the title and help text for sharing notes with a GP. OpenWebsiteAsync later compares the title
 * with that same resource to decide whether to build the GP access address from the HTTP service's
 * base URL and the user's selected entity. BackCommand leaves modally through InvokeAsync, while
 * OpenWebsiteCommand calls OpenWebsiteAsync directly.
 */
using System.Threading.Tasks;
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels;

public class ExternalLinkPageViewModel : AppBaseViewModel
{
    private readonly IHttpService _httpService;

    private readonly IBrowser _browser;

    private readonly IDeviceInfo _deviceInfo;

    /// <summary>
    /// Address opened by OpenWebsiteAsync, which assigns it only on its GP access branch.
    /// </summary>
    private string _url;

    private string _subTitle;

    public string SubTitle
    {
        get
        {
            return _subTitle;
        }
        set
        {
            SetProperty(ref _subTitle, value, "SubTitle");
        }
    }

    public DelegateCommand OpenWebsiteCommand { get; }

    public DelegateCommand BackCommand { get; }

    public ExternalLinkPageViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService, IAuthService authService, IHttpService httpService, IBrowser browser, IDeviceInfo deviceInfo, IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        _httpService = httpService;
        _browser = browser;
        _deviceInfo = deviceInfo;
        OpenWebsiteCommand = new DelegateCommand(async delegate
        {
            await OpenWebsiteAsync();
        }).ObservesCanExecute(() => CanExecute);
        BackCommand = new DelegateCommand(async delegate
        {
            await InvokeAsync(async delegate
            {
                await NavigateBackAsync();
            });
        }).ObservesCanExecute(() => CanExecute);
    }

    /// <summary>
    /// Without "gpAccess" the title and subtitle are left as they are; the base handler runs after
    /// Busy is cleared.
    /// </summary>
    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        base.Busy = true;
        if (parameters.ContainsKey("gpAccess"))
        {
            base.Title = AppResources.ShareNotesWithGpPageTitle;
            SubTitle = AppResources.ShareNotesWithGPHelpText;
        }

        base.Busy = false;
        await base.OnNavigatedToNewAsync(parameters);
    }

    /// <summary>
    /// On Android, the "OutofProcessActivity" preference is set to true before the browser opens.
    /// When the title is the GP page title, the address is the base URL followed by
    /// "ManageGPAccess?entityId=" and the selected entity's Guid. The browser launch is posted to
    /// the main thread and not awaited, so this method returns before the browser opens.
    /// </summary>
    internal async Task OpenWebsiteAsync()
    {
        if (_deviceInfo.Platform == DevicePlatform.Android)
        {
            base.PreferencesService.Set("OutofProcessActivity", value: true);
        }

        if (base.Title == AppResources.ShareNotesWithGpPageTitle)
        {
            IMobileUser currentUserCredentials = await AuthService.GetCurrentUserCredentials().ConfigureAwait(continueOnCapturedContext: false);
            _url = _httpService.BaseUrl + "ManageGPAccess?entityId=" + currentUserCredentials.SelectedEntityId;
        }

        base.DeviceService.BeginInvokeOnMainThread(async delegate
        {
            await _browser.OpenAsync(_url, BrowserLaunchMode.SystemPreferred);
        });
    }

    /// <summary>
    /// Goes back with modal navigation flagged, holding Busy until GoBackAsync returns.
    /// </summary>
    internal async Task NavigateBackAsync()
    {
        base.Busy = true;
        NavigationParameters navigationParameters = new NavigationParameters
        {
            { "useModalNavigation", true }
        };
        await base.Navigation.GoBackAsync(navigationParameters);
        base.Busy = false;
    }
}
