/*
 * Checks the current PIN against the stored credentials, validates the new PIN and its retype with
 * PinHelper, saves it through the auth service and closes the modal page. OldPin, Pin and
 * RetypedPin are bound from the page, and ErrorText holds the one message shown. UpdatePinAsync
 * clears that message first and stops at the first check that fails. Both commands run through
 * InvokeAsync and follow the base class's CanExecute.
 */
using System.Threading.Tasks;
using BadgerNotes.Helpers;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels.Auth;

/// <summary>
/// Changes the PIN kept on the phone: the current PIN must be the stored one, and the new one,
/// typed twice, must pass the same rules as when the PIN was first made.
/// </summary>
public class ChangePinCodePageViewModel : AppBaseViewModel
{
    private string _oldPin = string.Empty;
    private string _pin = string.Empty;
    private string _retypedPin = string.Empty;
    private string _errorText = string.Empty;

    public string OldPin
    {
        get => _oldPin;
        set => SetProperty(ref _oldPin, value);
    }

    public string Pin
    {
        get => _pin;
        set => SetProperty(ref _pin, value);
    }

    public string RetypedPin
    {
        get => _retypedPin;
        set => SetProperty(ref _retypedPin, value);
    }

    public string ErrorText
    {
        get => _errorText;
        set
        {
            // HasErrorText is derived from ErrorText, so its change has to be raised by hand. It
            // is raised only when SetProperty reports a new value.
            if (SetProperty(ref _errorText, value))
            {
                RaisePropertyChanged(nameof(HasErrorText));
            }
        }
    }

    /// <summary>
    /// Text made only of whitespace counts as no error, so nothing is shown for it.
    /// </summary>
    public bool HasErrorText => !string.IsNullOrWhiteSpace(ErrorText);

    public DelegateCommand CancelCommand { get; }
    public DelegateCommand UpdateCommand { get; }


    public ChangePinCodePageViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService,
        IAuthService authService, IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        CancelCommand = new DelegateCommand(async () => await InvokeAsync(NavigateBackAsync)).ObservesCanExecute(() => CanExecute);
        UpdateCommand = new DelegateCommand(async () => await InvokeAsync(UpdatePinAsync)).ObservesCanExecute(() => CanExecute);
    }


    internal async Task UpdatePinAsync()
    {
        Busy = true;
        ErrorText = string.Empty;

        var credentials = await AuthService.GetCurrentUserCredentials().ConfigureAwait(false);
        // The old PIN is checked first, so a wrong current PIN is reported before any rule about
        // the new one.
        if (OldPin != credentials.Passcode)
        {
            ErrorText = AppResources.IncorrectPin;
            Busy = false;
            return;
        }

        // Empty when the new PIN is accepted, else the first rule it breaks.
        var pinError = PinHelper.HasError(Pin, RetypedPin);
        if (!string.IsNullOrEmpty(pinError))
        {
            ErrorText = pinError;
            Busy = false;
            return;
        }

        await AuthService.SavePin(Pin).ConfigureAwait(false);

        // After ConfigureAwait(false) the code may go on off the UI thread, so closing the modal
        // page is posted to the main thread. The close is queued, not awaited, so Busy is reset
        // before the page has gone.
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
