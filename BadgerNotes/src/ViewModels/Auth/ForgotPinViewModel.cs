using System.Threading.Tasks;
using BadgerNotes.Models.Navigation;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels.Auth;

/// <summary>
/// Behind the forgotten-PIN page and popup: a PIN cannot be recovered, so the user logs out and
/// logs in again to choose a new one.
/// </summary>
public class ForgotPinViewModel : AppBaseViewModel
{
    private readonly ILogOutService _logoutService;

    private bool _useModalNavigation;

    public DelegateCommand CancelCommand { get; }

    public DelegateCommand LogoutCommand { get; }

    public ForgotPinViewModel(IBaseServiceContainer baseServiceContainer,
        ILogService logService,
        IAuthService authService,
        ILogOutService logOutService,
        IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        _logoutService = logOutService;

        CancelCommand = new DelegateCommand(async () => await InvokeAsync(CancelAsync))
            .ObservesCanExecute(() => CanExecute);
        LogoutCommand = new DelegateCommand(async () => await InvokeAsync(LogoutAsync))
            .ObservesCanExecute(() => CanExecute);
    }

    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        // The PIN page opens the popup modally.
        _useModalNavigation = parameters.GetValue<bool>(KnownNavigationParameters.UseModalNavigation);

        await base.OnNavigatedToNewAsync(parameters);
    }

    internal async Task CancelAsync()
    {
        Busy = true;

        await Navigation.GoBackAsync(new NavigationParameters
        {
            { KnownNavigationParameters.UseModalNavigation, _useModalNavigation }
        });

        Busy = false;
    }

    internal async Task LogoutAsync()
    {
        Busy = true;

        await _logoutService.EndSession();

        // A popup is closed first; the login then replaces the pages behind it.
        if (_useModalNavigation)
        {
            await Navigation.GoBackAsync(new NavigationParameters { { KnownNavigationParameters.UseModalNavigation, true } });
        }

        await Navigation.NavigateAsync("/NavigationPage/LoginPage", new NavigationParameters
        {
            { NavigationParams.PageRedirect, "/NavigationPage/WelcomePage" }
        });

        Busy = false;
    }
}
