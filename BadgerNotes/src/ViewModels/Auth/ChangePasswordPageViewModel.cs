using System.Threading.Tasks;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Microsoft.Maui.Networking;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels.Auth;

/// <summary>
/// Changes the account's password (direct sign-in only): the old one, and the new one typed
/// twice. The two new ones must match before the server is asked; once it agrees, the password
/// kept on the phone for renewing the session is the new one.
/// </summary>
public class ChangePasswordPageViewModel : AppBaseViewModel
{
    private readonly IMembershipService _membershipService;

    private string _oldPassword = string.Empty;
    private string _password = string.Empty;
    private string _retypedPassword = string.Empty;
    private string _errorText = string.Empty;

    public string OldPassword
    {
        get => _oldPassword;
        set => SetProperty(ref _oldPassword, value);
    }

    public string Password
    {
        get => _password;
        set => SetProperty(ref _password, value);
    }

    public string RetypedPassword
    {
        get => _retypedPassword;
        set => SetProperty(ref _retypedPassword, value);
    }

    public string ErrorText
    {
        get => _errorText;
        set
        {
            if (SetProperty(ref _errorText, value))
            {
                RaisePropertyChanged(nameof(HasErrorText));
            }
        }
    }

    public bool HasErrorText => !string.IsNullOrWhiteSpace(ErrorText);

    public DelegateCommand CancelCommand { get; }
    public DelegateCommand UpdateCommand { get; }


    public ChangePasswordPageViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService,
        IAuthService authService, IMembershipService membershipService, IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        _membershipService = membershipService;

        CancelCommand = new DelegateCommand(async () => await InvokeAsync(NavigateBackAsync)).ObservesCanExecute(() => CanExecute);
        UpdateCommand = new DelegateCommand(async () => await InvokeAsync(UpdatePasswordAsync)).ObservesCanExecute(() => CanExecute);
    }


    internal async Task UpdatePasswordAsync()
    {
        Busy = true;
        ErrorText = string.Empty;

        if (Password != RetypedPassword)
        {
            ErrorText = AppResources.UpdatePasswordNotMatch;
            Busy = false;
            return;
        }

        if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            await PopupService.ShowInformationPopup(AppResources.SettingsPasswordModifyOfflineWarning);
            Busy = false;
            return;
        }

        // The server checks the old password and its own rules for the new one.
        if (!await _membershipService.ChangeCurrentPasswordAsync(OldPassword, Password).ConfigureAwait(false))
        {
            ErrorText = AppResources.UpdatePasswordFailed;
            Busy = false;
            return;
        }

        // The session is renewed with the stored password, so it must follow the change.
        var credentials = await AuthService.GetCurrentUserCredentials().ConfigureAwait(false);
        credentials.Password = Password;
        await AuthService.UpdateUserCredentialsAsync(credentials).ConfigureAwait(false);

        DeviceService.BeginInvokeOnMainThread(async () =>
        {
            await Navigation.GoBackAsync(new NavigationParameters { { KnownNavigationParameters.UseModalNavigation, true } });
        });

        Busy = false;
    }


    internal async Task NavigateBackAsync()
    {
        Busy = true;
        await Navigation.GoBackAsync(new NavigationParameters { { KnownNavigationParameters.UseModalNavigation, true } });
        Busy = false;
    }
}
