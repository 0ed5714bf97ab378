/*
 * Holds a selected language taken from the language service's supported list. Each change of
 * selection reloads the header, message and button texts from the app's resources in that
 * language's culture. Initialize seeds the selection from the service's current language. Continue
 * saves the selection as preferred only when it differs from the current language. Both Continue
 * and Close go back modally with a flag that says whether the language changed.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using BadgerNotes.Models;
using BadgerNotes.Models.Navigation;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels.Popups;

/// <summary>
/// Lets the user pick the app's language before logging in. The popup's own texts are shown in
/// the language being picked, so the user can read them before confirming.
/// </summary>
public class LanguagePickerPopupViewModel : AppBaseViewModel
{
    private readonly ILanguageService _languageService;

    /// <summary>
    /// Null until Initialize sets it. While it is null, SetTexts falls back to the service's
    /// default language.
    /// </summary>
    private Language _selectedLanguage;
    private string _modalHeaderLabel;
    private string _translationComingSoonMessage;
    private string _closeButtonText;
    private string _continueButtonText;

    public ReadOnlyCollection<Language> SupportedLanguages => _languageService.BadgerNotesSupportedLanguages;

    public Language SelectedLanguage
    {
        get => _selectedLanguage;
        set
        {
            // Texts are rebuilt only when SetProperty reports a change, so reselecting the same
            // item does no resource lookups.
            if (SetProperty(ref _selectedLanguage, value))
            {
                SetTexts();
            }
        }
    }

    public string ModalHeaderLabel
    {
        get => _modalHeaderLabel;
        set => SetProperty(ref _modalHeaderLabel, value);
    }

    public string TranslationComingSoonMessage
    {
        get => _translationComingSoonMessage;
        set => SetProperty(ref _translationComingSoonMessage, value);
    }

    public string CloseButtonText
    {
        get => _closeButtonText;
        set => SetProperty(ref _closeButtonText, value);
    }

    public string ContinueButtonText
    {
        get => _continueButtonText;
        set => SetProperty(ref _continueButtonText, value);
    }

    public DelegateCommand CloseCommand { get; }

    public DelegateCommand ChangeLanguageCommand { get; }

    public LanguagePickerPopupViewModel(IBaseServiceContainer baseServiceContainer,
        ILogService logService,
        IAuthService authService,
        ILanguageService languageService,
        IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        _languageService = languageService;

        // Close always reports no change, even if the user moved the selection first, because
        // nothing is saved on this path.
        CloseCommand = new DelegateCommand(async () => await InvokeAsync(() => CloseAsync(false)))
            .ObservesCanExecute(() => CanExecute);
        ChangeLanguageCommand = new DelegateCommand(async () => await InvokeAsync(ChangeLanguageAsync))
            .ObservesCanExecute(() => CanExecute);
    }

    public override void Initialize(INavigationParameters parameters)
    {
        base.Initialize(parameters);

        // This sets the property, not the field, so SetTexts runs and the texts are filled before
        // the popup shows.
        SelectedLanguage = _languageService.GetSelectedLanguage();
    }

    internal async Task ChangeLanguageAsync()
    {
        Busy = true;

        // Choosing the language already in use changes nothing, so the page behind need not
        // refresh.
        var changed = SelectedLanguage != null && SelectedLanguage != _languageService.GetSelectedLanguage();

        // A null selection counts as unchanged. Nothing is saved, and the page behind is told that
        // no change happened.
        if (changed)
        {
            _languageService.SetPreferredLanguage(SelectedLanguage);
        }

        // CloseAsync clears Busy after navigating, so this method does not clear it itself.
        await CloseAsync(changed);
    }

    internal async Task CloseAsync(bool languageChangeHappened)
    {
        Busy = true;

        // UseModalNavigation closes the popup as a modal. LanguageChangeHappened carries the flag
        // the page behind reads to decide whether to refresh.
        var navigationParams = new NavigationParameters
        {
            { KnownNavigationParameters.UseModalNavigation, true },
            { NavigationParams.LanguageChangeHappened, languageChangeHappened }
        };

        await Navigation.GoBackAsync(navigationParams);

        Busy = false;
    }

    private void SetTexts()
    {
        // The culture comes from the language's CultureInfo name, with the default language used
        // when nothing is selected. GetCultureInfo throws for a name it does not recognise.
        var culture = CultureInfo.GetCultureInfo((SelectedLanguage ?? _languageService.DefaultLanguage).CultureInfo);

        // Each text is looked up by its resource key in the chosen culture, not the app's current
        // culture. So picking another language shows the header in that language before Continue
        // is tapped. A key missing in that culture falls back through the resource manager's usual
        // parent-culture chain.
        ModalHeaderLabel = AppResources.ResourceManager.GetString(nameof(AppResources.LanguagePickerHeader), culture);
        TranslationComingSoonMessage = AppResources.ResourceManager.GetString(nameof(AppResources.LanguagePickerTranslationComingSoon), culture);
        CloseButtonText = AppResources.ResourceManager.GetString(nameof(AppResources.Close), culture);
        ContinueButtonText = AppResources.ResourceManager.GetString(nameof(AppResources.Continue), culture);
    }
}
