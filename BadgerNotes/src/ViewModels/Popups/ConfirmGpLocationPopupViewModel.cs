/*
 * Keeps two flags for the yes and no answers and turns whichever one becomes checked into three
 * visibility flags. The origin flag, read once in Initialize, decides both whether the
 * create-account text shows and which page Continue opens. Continue and the create-account link
 * each close the popup first and then open their page modally. Close only goes back.
 */
using System.Threading.Tasks;
using BadgerNotes.Models.Navigation;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels.Popups;

/// <summary>
/// Asks whether the user's GP practice is in England before NHS login opens, since NHS login is only
/// for those. Yes lets the user continue: to NHS login registration when the popup was opened from
/// IdentityProviderSelectionPage, else to the NHS login page, with the reminder that NHS login
/// only logs in to an account that exists. No says NHS login isn't available.
/// </summary>
public class ConfirmGpLocationPopupViewModel : AppBaseViewModel
{
    /// <summary>
    /// Read in Initialize. GetValue&lt;bool&gt; gives false when the parameter is absent.
    /// </summary>
    private bool _isFromIdentityProviderSelection;
    private bool _isPositiveResponseChecked;
    private bool _isNegativeResponseChecked;
    private bool _showNhsLoginUnavailableText;
    private bool _showCreateAccountText;
    private bool _showContinueButton;

    public ConfirmGpLocationPopupViewModel(
        IBaseServiceContainer baseServiceContainer,
        ILogService logService,
        IAuthService authService,
        IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        ContinueCommand = new DelegateCommand(async () => await InvokeAsync(ContinueAsync))
            .ObservesCanExecute(() => CanExecute);
        CloseCommand = new DelegateCommand(async () => await InvokeAsync(() => Navigation.GoBackAsync()))
            .ObservesCanExecute(() => CanExecute);
        NavigateToCreateAccountCommand = new DelegateCommand(async () => await InvokeAsync(NavigateToCreateAccountAsync))
            .ObservesCanExecute(() => CanExecute);
    }

    public DelegateCommand ContinueCommand { get; }

    public DelegateCommand CloseCommand { get; }

    public DelegateCommand NavigateToCreateAccountCommand { get; }

    public string ConfirmGpLocationTitle => AppResources.ConfirmGpLocationTitle;

    public string ConfirmPopUpText => AppResources.ConfirmGpLocationText;

    public string GroupName => "ConfirmGpLocation";

    public string PositiveResponse => AppResources.ConfirmGpLocationPositiveResponse;

    public string NegativeResponse => AppResources.ConfirmGpLocationNegativeResponse;

    public string NhsLoginNotAvailableText => AppResources.NhsLoginNotAvailable;

    public bool IsPositiveResponseChecked
    {
        get => _isPositiveResponseChecked;
        set
        {
            // Only a change to true updates the display, and unchecking an answer raises nothing
            // here. The visibility flags therefore follow whichever answer was checked most
            // recently.
            if (SetProperty(ref _isPositiveResponseChecked, value) && value)
            {
                ShowResponse(true);
            }
        }
    }

    public bool IsNegativeResponseChecked
    {
        get => _isNegativeResponseChecked;
        set
        {
            if (SetProperty(ref _isNegativeResponseChecked, value) && value)
            {
                ShowResponse(false);
            }
        }
    }

    public bool ShowNhsLoginUnavailableText
    {
        get => _showNhsLoginUnavailableText;
        set => SetProperty(ref _showNhsLoginUnavailableText, value);
    }

    public bool ShowCreateAccountText
    {
        get => _showCreateAccountText;
        set => SetProperty(ref _showCreateAccountText, value);
    }

    public bool ShowContinueButton
    {
        get => _showContinueButton;
        set => SetProperty(ref _showContinueButton, value);
    }

    public override void Initialize(INavigationParameters parameters)
    {
        base.Initialize(parameters);

        _isFromIdentityProviderSelection = parameters.GetValue<bool>(NavigationParams.IsFromIdentityProviderSelection);
    }

    /// <summary>
    /// Worked cases: yes with _isFromIdentityProviderSelection true shows only the Continue button.
    /// Yes with it false shows Continue plus the create-account text. No shows only the unavailable
    /// text.
    /// </summary>
    private void ShowResponse(bool isGpInEngland)
    {
        ShowContinueButton = isGpInEngland;
        ShowNhsLoginUnavailableText = !isGpInEngland;
        ShowCreateAccountText = isGpInEngland && !_isFromIdentityProviderSelection;
    }

    /// <summary>
    /// The popup closes before the NHS login page opens over the page beneath it.
    /// </summary>
    internal async Task ContinueAsync()
    {
        await Navigation.GoBackAsync();

        var navigationParams = new NavigationParameters
        {
            { "useModalNavigation", true }
        };

        // The target comes from the same flag that hides the create-account text: registration
        // when true, the login page when false.
        await Navigation.NavigateAsync(_isFromIdentityProviderSelection ? "NhsLoginRegisterPage" : "NhsLoginPage", navigationParams);
    }

    internal async Task NavigateToCreateAccountAsync()
    {
        // Reachable only through the create-account text, which shows only for a yes answer when
        // the flag is false. Like ContinueAsync, it closes the popup before opening its page
        // modally.
        await Navigation.GoBackAsync();

        var navigationParams = new NavigationParameters
        {
            { "useModalNavigation", true }
        };

        await Navigation.NavigateAsync("CreateAccountPage", navigationParams);
    }
}
