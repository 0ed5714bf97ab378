/*
 * Runs the welcome page's buttons and its language display. Each button command calls
 * NavigateToAsync with a page name and a flag for whether to open that page modally, and Busy is
 * set while the navigation runs. The selected language's short name is read when the page is first
 * shown. It is read again when a return to the page carries LanguageChangeHappened.
 */
using System.Threading.Tasks;
using BadgerNotes.Models.Navigation;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels.Auth;

/// <summary>
/// The first page of a user without a PIN: create an account, log in, get help, watch the
/// tutorials or change the app's language.
/// </summary>
public class WelcomePageViewModel : AppBaseViewModel
{
    private readonly ILanguageService _languageService;

    /// <summary>
    /// Short name of the language the service reports as selected. It is read on first arrival and
    /// again after the picker reports a change.
    /// </summary>
    private string _selectedLanguageCode;

    public string SelectedLanguageCode
    {
        get => _selectedLanguageCode;
        set => SetProperty(ref _selectedLanguageCode, value);
    }

    public DelegateCommand LanguagePickerCommand { get; }

    public DelegateCommand CreateAccountCommand { get; }

    public DelegateCommand LoginCommand { get; }

    public DelegateCommand LoginHelpCommand { get; }

    public DelegateCommand TutorialCommand { get; }

    public WelcomePageViewModel(IBaseServiceContainer baseServiceContainer,
        ILogService logService,
        IAuthService authService,
        ILanguageService languageService,
        IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        _languageService = languageService;

        // The language picker and the account creation open modally; they go back with
        // useModalNavigation.
        LanguagePickerCommand = new DelegateCommand(async () => await InvokeAsync(() => NavigateToAsync("LanguagePickerPopup", true)))
            .ObservesCanExecute(() => CanExecute);
        CreateAccountCommand = new DelegateCommand(async () => await InvokeAsync(() => NavigateToAsync("CreateAccountPage", true)))
            .ObservesCanExecute(() => CanExecute);
        LoginCommand = new DelegateCommand(async () => await InvokeAsync(() => NavigateToAsync("LoginPage", false)))
            .ObservesCanExecute(() => CanExecute);
        LoginHelpCommand = new DelegateCommand(async () => await InvokeAsync(() => NavigateToAsync("LoginHelpPage", false)))
            .ObservesCanExecute(() => CanExecute);
        TutorialCommand = new DelegateCommand(async () => await InvokeAsync(() => NavigateToAsync("TutorialVideoPage", false)))
            .ObservesCanExecute(() => CanExecute);
    }

    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        // The page loads its first language label here.
        SelectedLanguageCode = _languageService.GetSelectedLanguage().ShortName;

        await base.OnNavigatedToNewAsync(parameters);
    }

    public override async Task OnNavigatedToAsync(INavigationParameters parameters)
    {
        // The language picker sends this back when the user chose another language.
        if (parameters.GetValue<bool>(NavigationParams.LanguageChangeHappened))
        {
            // Without this, the label would still show the old language after the picker closes.
            SelectedLanguageCode = _languageService.GetSelectedLanguage().ShortName;
        }

        await base.OnNavigatedToAsync(parameters);
    }

    /// <summary>
    /// A relative page name pushes onto the current stack, and the modal flag is the only parameter
    /// sent.
    /// </summary>
    internal async Task NavigateToAsync(string page, bool useModalNavigation)
    {
        Busy = true;

        var navigationParams = new NavigationParameters
        {
            { KnownNavigationParameters.UseModalNavigation, useModalNavigation }
        };

        // Busy is cleared only after this call completes.
        await Navigation.NavigateAsync(page, navigationParams);

        Busy = false;
    }
}
