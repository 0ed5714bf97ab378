using System.Threading.Tasks;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels.Popups;

/// <summary>
/// Shown when an invite belongs to someone who already has an account: close, or go and log in,
/// where the new care record can be added.
/// </summary>
public class AccountExistsPopupViewModel : AppBaseViewModel
{
    public DelegateCommand CloseCommand { get; }

    public DelegateCommand RedirectCommand { get; }

    public AccountExistsPopupViewModel(IBaseServiceContainer baseServiceContainer,
        ILogService logService,
        IAuthService authService,
        IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        CloseCommand = new DelegateCommand(async () => await InvokeAsync(CloseAsync))
            .ObservesCanExecute(() => CanExecute);
        RedirectCommand = new DelegateCommand(async () => await InvokeAsync(RedirectAsync))
            .ObservesCanExecute(() => CanExecute);
    }

    internal async Task CloseAsync()
    {
        Busy = true;

        await Navigation.GoBackAsync(new NavigationParameters { { KnownNavigationParameters.UseModalNavigation, true } });

        Busy = false;
    }

    internal async Task RedirectAsync()
    {
        await CloseAsync();

        // The account creation behind the popup is left for the login, with the welcome page
        // beneath it.
        await Navigation.NavigateAsync("/NavigationPage/WelcomePage/LoginPage");
    }
}
