/*
 * Backs a help page whose commands either move to another page of the app or open an outside web
 * page through the base class's OpenLink. Page moves go through NavigateToAsync, which sets Busy
 * around the navigation. The login page is pushed normally, while account creation opens modally.
 */
using System.Threading.Tasks;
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
/// Help for a user who cannot log in: links to the login, the forgotten-password page, account
/// creation and the portal's frequently asked questions.
/// </summary>
public class LoginHelpPageViewModel : BaseExternalLinkViewModel
{
    private readonly IHttpService _httpService;

    public DelegateCommand CancelCommand { get; }

    public DelegateCommand NavigateToLoginCommand { get; }

    public DelegateCommand NavigateToForgotPasswordCommand { get; }

    public DelegateCommand NavigateToCreateAccountCommand { get; }

    public DelegateCommand NavigateToFaqCommand { get; }

    public LoginHelpPageViewModel(IBaseServiceContainer baseServiceContainer,
        ILogService logService,
        IAuthService authService,
        IHttpService httpService,
        IBrowser browser,
        IDeviceInfo deviceInfo,
        IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, browser, deviceInfo, analyticsLogger)
    {
        _httpService = httpService;

        Title = AppResources.LoginHelp;

        // Cancel just returns to the previous page, with no parameters.
        CancelCommand = new DelegateCommand(async () => await InvokeAsync(async () => await Navigation.GoBackAsync()))
            .ObservesCanExecute(() => CanExecute);
        NavigateToLoginCommand = new DelegateCommand(async () => await InvokeAsync(() => NavigateToAsync("LoginPage", false)))
            .ObservesCanExecute(() => CanExecute);
        NavigateToCreateAccountCommand = new DelegateCommand(async () => await InvokeAsync(() => NavigateToAsync("CreateAccountPage", true)))
            .ObservesCanExecute(() => CanExecute);
        // The forgotten-password address is whatever the auth service returns when the command
        // runs, not when the page was built.
        NavigateToForgotPasswordCommand = new DelegateCommand(async () => await InvokeAsync(() => OpenLink(AuthService.GetPasswordUrl())))
            .ObservesCanExecute(() => CanExecute);
        // The FAQ address is the HTTP service's base URL with Help/Faq appended directly, so the
        // base URL must end with a slash for the path to stay separate.
        NavigateToFaqCommand = new DelegateCommand(async () => await InvokeAsync(() => OpenLink($"{_httpService.BaseUrl}Help/Faq")))
            .ObservesCanExecute(() => CanExecute);
    }

    internal async Task NavigateToAsync(string page, bool useModalNavigation)
    {
        Busy = true;

        // A page name without a leading slash is pushed on the current stack, so going back
        // returns to this help page.
        await Navigation.NavigateAsync(page, new NavigationParameters
        {
            { KnownNavigationParameters.UseModalNavigation, useModalNavigation }
        });

        Busy = false;
    }
}
