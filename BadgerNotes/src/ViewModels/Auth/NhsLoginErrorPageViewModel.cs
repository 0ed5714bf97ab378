/*
 * Shows a message for the NhsLoginError it was given and offers two ways back. TryAgainCommand
 * returns with no error, so the calling page stays open, while CloseCommand returns the same error
 * so the caller can act on it. Both go back modally through GoBackAsync.
 */
using System.Threading.Tasks;
using BadgerNotes.Enums;
using BadgerNotes.Models.Navigation;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels.Auth;

/// <summary>
/// Shows what went wrong with NHS login (the NhsLoginError it is given) over the NHS login page
/// that failed. "Try again" goes back to that page; "Close" goes back with the error, and that page
/// then leaves NHS login as its Cancel does.
/// </summary>
public class NhsLoginErrorPageViewModel : AppBaseViewModel
{
    /// <summary>
    /// Kept from navigation so that CloseCommand can hand it back unchanged.
    /// </summary>
    private NhsLoginError _nhsLoginError;
    private string _errorMessage;

    public NhsLoginErrorPageViewModel(
        IBaseServiceContainer baseServiceContainer,
        ILogService logService,
        IAuthService authService,
        IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        TryAgainCommand = new DelegateCommand(async () => await InvokeAsync(() => GoBackAsync(new NavigationParameters())))
            .ObservesCanExecute(() => CanExecute);
        CloseCommand = new DelegateCommand(async () => await InvokeAsync(() => GoBackAsync(new NavigationParameters { { NavigationParams.NhsLoginError, _nhsLoginError } })))
            .ObservesCanExecute(() => CanExecute);
    }

    public DelegateCommand TryAgainCommand { get; }

    public DelegateCommand CloseCommand { get; }

    public string ErrorMessage
    {
        get => _errorMessage;
        set => SetProperty(ref _errorMessage, value);
    }

    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        _nhsLoginError = parameters.GetValue<NhsLoginError>(NavigationParams.NhsLoginError);

        // LoginUnknownError and any value not listed fall through to the generic unknown-error
        // text.
        ErrorMessage = _nhsLoginError switch
        {
            NhsLoginError.LoginUserNotFoundError => AppResources.NhsLoginUserNotFound,
            NhsLoginError.RegistrationUnknownError => AppResources.CreateAccountFailed,
            NhsLoginError.NoConsentGiven => AppResources.NhsLoginNoConsentGiven,
            NhsLoginError.DemographicsCheckFailed => AppResources.DemopgraphicsChecksFailed,
            NhsLoginError.AccountIsLocked => AppResources.NhsLoginAccountIsLocked,
            _ => AppResources.LoginUnknownError
        };

        await base.OnNavigatedToNewAsync(parameters);
    }

    private async Task GoBackAsync(NavigationParameters navigationParams)
    {
        // Each command passes fresh parameters, and the modal flag is added to them here before
        // going back.
        navigationParams.Add("useModalNavigation", true);

        await Navigation.GoBackAsync(navigationParams);
    }
}
