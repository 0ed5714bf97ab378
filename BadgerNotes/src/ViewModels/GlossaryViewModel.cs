/*
 * Drives a glossary screen in three stages. Navigation supplies a care location id and a maternity
 * flag. Each time the page becomes active, it fetches that location's supported languages, selects
 * the user's preferred language if offered, and downloads that language's terms into a cached
 * list. Every displayed list is rebuilt from that cache: search filters it, clearing the filter
 * restores it, and choosing another language refetches it in the background. Terms are sorted and
 * grouped by first letter with a case-insensitive comparer for the selected language's culture.
 * Nothing is fetched until a non-empty id arrives, and offline the languages fall back to English
 * and the terms to an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BadgerNotes.Helpers;
using BadgerNotes.Models;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Models.Http;
using BadgerNotes.Models.Shared;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism;
using Prism.Commands;
using Prism.Navigation;
using Syncfusion.Maui.DataSource.Extensions;
using NetworkAccess = Microsoft.Maui.Networking.NetworkAccess;
using ReferenceLibraryXPlatform;
using static System.StringComparer;

namespace BadgerNotes.ViewModels;
public class GlossaryViewModel : AppBaseViewModel, IActiveAware
{
    #region Fields
    private readonly IReferenceLibraryControllerService _referenceLibraryControllerService;
    private readonly IPreferencesService _preferencesService;
    private readonly ILanguageService _languageService;
    private readonly IReferenceLibraryLanguageService _referenceLibraryLanguageService;
    private readonly IHttpService _httpService;

    private readonly ContentOptions _contentOptions = ContentOptions.GlossaryTerms | ContentOptions.GlossaryMaternity;

    /// <summary>
    /// When true, the next activation skips reloading; OnIsActiveChanged resets it to false after
    /// every change, so the skip applies once.
    /// </summary>
    private bool _isBackNavigation;
    private bool _isMaternity;

    private List<GenericListViewItem> _glossaryTerms;
    private string _errorText = string.Empty;

    private bool _noSearchResults;

    private string _searchText;

    private bool _isActive;
    private IList<Language> _supportedLanguages;
    private Language _selectedLanguage;
    private bool _shouldShowLanguageSelector;
    /// <summary>
    /// Care location id taken from navigation and used in every API route; while it is Guid.Empty,
    /// LoadData and the language setter fetch nothing.
    /// </summary>
    private Guid _cachedEntityId;
    /// <summary>
    /// Unfiltered terms for the selected language; search and clear-filter rebuild the visible list
    /// from it, and while it is null both do nothing.
    /// </summary>
    private List<Knibblet> _cachedResults;
    /// <summary>
    /// Raised only while LoadData picks a language, so the SelectedLanguage setter does not start a
    /// second fetch for the same selection.
    /// </summary>
    private bool _isSelectingForLoad;
    #endregion
    #region Events
    public event EventHandler IsActiveChanged;
    #endregion

    #region Properties
    /// <summary>
    /// Whitespace-only error text counts as no error, so the error view stays hidden.
    /// </summary>
    public bool HasErrorText => !string.IsNullOrWhiteSpace(ErrorText);

    public List<GenericListViewItem> GlossaryTerms
    {
        get => _glossaryTerms;
        set => SetProperty(ref _glossaryTerms, value);
    }

    public string ErrorText
    {
        get => _errorText;
        set
        {
            if(SetProperty(ref _errorText, value))
            {
                RaisePropertyChanged(nameof(HasErrorText));
            }
        }
    }

    public bool NoSearchResults
    {
        get => _noSearchResults;
        set => SetProperty(ref _noSearchResults, value);
    }

    public string SearchText
    {
        get => _searchText;
        set => SetProperty(ref _searchText, value);
    }

    public bool IsActive
    {
        get => _isActive;
        set
        {
            if(SetProperty(ref _isActive, value))
            {
                // Raised only when the value actually changes, so repeated activation with the
                // same value does not reload the data.
                IsActiveChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public IList<Language> SupportedLanguages
    {
        get => _supportedLanguages;
        private set => SetProperty(ref _supportedLanguages, value);
    }

    public Language SelectedLanguage
    {
        get => _selectedLanguage;
        set
        {
            SetProperty(ref _selectedLanguage, value);
            // Setting a language reloads terms only once a care location id has arrived through
            // navigation; the constructor's default selection runs before that, and LoadData's own
            // selection fetches the terms itself, so neither triggers a request here.
            if(SelectedLanguage is not null && _cachedEntityId != Guid.Empty && !_isSelectingForLoad)
            {
                FilterByLanguageCode(SelectedLanguage);
            }
        }
    }

    public bool ShouldShowLanguageSelector
    {
        get => _shouldShowLanguageSelector;
        set => SetProperty(ref _shouldShowLanguageSelector, value);
    }

    public DelegateCommand<object> ShowGlossaryItemCommand { get; }
    public DelegateCommand<string> SearchCommand { get; }
    public DelegateCommand ClearFilterCommand { get; }
    #endregion

    #region Constructor
    public GlossaryViewModel(
        IBaseServiceContainer baseServiceContainer,
        ILogService logService,
        IAuthService authService,
        IReferenceLibraryControllerService referenceLibraryControllerService,
        IPreferencesService preferencesService,
        ILanguageService languageService,
        IReferenceLibraryLanguageService referenceLibraryLanguageService,
        IHttpService httpService,
        IAnalyticsLogger analyticsLogger
    )
        : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        _referenceLibraryControllerService = referenceLibraryControllerService;
        _preferencesService = preferencesService;
        _languageService = languageService;
        _referenceLibraryLanguageService = referenceLibraryLanguageService;
        _httpService = httpService;

        // All three commands are disabled while the base class's CanExecute is false.
        ShowGlossaryItemCommand = new DelegateCommand<object>(
            async item => await InvokeAsync(async () => await ShowGlossaryItem(item))
        ).ObservesCanExecute(() => CanExecute);

        SearchCommand = new DelegateCommand<string>(SearchGlossary).ObservesCanExecute(() => CanExecute);
        ClearFilterCommand = new DelegateCommand(ClearFilter).ObservesCanExecute(() => CanExecute);

        // Unsubscribed again in Destroy.
        IsActiveChanged += OnIsActiveChanged;

        // Runs before any care location id is known, so the resulting language selection does not
        // trigger a fetch.
        InitialiseLanguagePicker();
    }
    #endregion

    #region Overrides
    public override void Initialize(INavigationParameters parameters)
    {
        base.Initialize(parameters);

        // The parameters must carry a Guid under selectedEntityId and a CareRecordType under
        // careRecordType; the casts throw otherwise.
        ProcessNavigationParams(parameters);
    }

    public override void Destroy()
    {
        IsActiveChanged -= OnIsActiveChanged;
        GlossaryTerms?.Clear();
        GlossaryTerms = null;
        _cachedResults = null;
        base.Destroy();
    }
    #endregion

    #region Methods
    /// <summary>
    /// Loads only when the page becomes active, not when it is deactivated; the Busy flag brackets
    /// the whole load.
    /// </summary>
    public async void OnIsActiveChanged(object sender, EventArgs e)
    {
        if(IsActive && !_isBackNavigation)
        {
            Busy = true;
            await InvokeAsync(async () => await LoadData()).ConfigureAwait(false);
            Busy = false;
        }

        _isBackNavigation = false;
    }

    internal async Task ShowGlossaryItem(object glossaryItem)
    {
        // When offline, the user gets a warning popup instead of a navigation that would need the
        // network.
        if(ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            await PopupService.ShowInformationPopup(AppResources.GeneralOfflineWarning);
            return;
        }

        if(glossaryItem is not GenericListViewItem navItem)
        {
            return;
        }

        Busy = true;
        // Passes both the localized term id and the id of its default-language counterpart, which
        // is Guid.Empty when the term has no localization key.
        var navParams = new NavigationParameters
        {
            { "glossaryItemId", navItem.Id },
            { "glossaryItemOriginalEnglishTermId", navItem.DefaultLanguageItemId },
            { "useModalNavigation", true }
        };
        await Navigation.NavigateAsync("GlossarySectionPopup", navParams);
        Busy = false;
    }

    internal void SearchGlossary(string searchTerm)
    {
        try
        {
            Busy = true;
            // A blank search leaves the current list untouched; ClearFilter is what restores the
            // full list.
            if(Equals(_cachedResults, null) || string.IsNullOrWhiteSpace(searchTerm?.Trim()))
            {
                Busy = false;
                return;
            }

            // Both sides are upper-cased with the current culture, so matching ignores case; each
            // call filters the full cache, not the previous result.
            var filteredGlossaryTerms = _cachedResults.Where(f => SearchStringForTerm(f.Title.ToUpper(), searchTerm.ToUpper()));
            ShowGlossaryTerms(filteredGlossaryTerms);
            Busy = false;
        }
        catch(Exception ex)
        {
            // Logging runs on the thread pool, so this command handler stays synchronous.
            Task.Run(async () => await LogService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(),
                ex)); // End Task Block
            Busy = false;
        }
    }

    /// <summary>
    /// Returns true when every word of the search occurs somewhere in the title, in any order. For
    /// example, "HEART (RATE)" splits into "HEART" and "RATE" and matches "RESTING HEART RATE" but
    /// not "HEART". A search made only of delimiters yields no parts, so every title matches.
    /// </summary>
    private bool SearchStringForTerm(string glossaryTitle, string searchTerm)
    {
        var delimiters = new[] { " ", "(", ")", "," };
        var searchTermParts = searchTerm.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
        return searchTermParts.All(s => glossaryTitle.Contains(s));
    }

    internal void ClearFilter()
    {
        try
        {
            if(Equals(_cachedResults, null))
            {
                return;
            }
            Busy = true;
            ShowGlossaryTerms(_cachedResults);
            Busy = false;
        }
        catch(Exception ex)
        {
            Task.Run(async () => await LogService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(),
                ex)); // End Task Block
            Busy = false;
        }
    }

    private async Task<List<Knibblet>> LoadGlossaryItemsForLanguage(Language selectedLanguage)
    {
        // Never returns null: offline, or when the request yields no value, the result is an empty
        // list. The maternity flag is formatted into the route by bool.ToString.
        if(ConnectivityService.NetworkAccess == NetworkAccess.Internet)
        {
            Result<List<Knibblet>> glossaryResult = await _httpService.Get<List<Knibblet>>(
                $"api/GlossaryApi/GetTermsForLanguage/{_cachedEntityId}/{_isMaternity}/{selectedLanguage.ISO_639_3_Code}", GetCurrentCancellationToken()
            );

            if(glossaryResult.HasValue)
            {
                return glossaryResult.Value;
            }
        }

        return new List<Knibblet>();
    }

    private async Task<IList<Language>> GetSupportedLanguages()
    {
        // Offline or while the page is inactive, no request is made and only English is offered.
        if(ConnectivityService.NetworkAccess != NetworkAccess.Internet || !IsActive)
        {
            return new List<Language> {
                GetDefaultEnglishLanguage()
            };
        }

        Result<List<GlossaryLanguage>> supportedLanguagesResult = await _httpService.Get<List<GlossaryLanguage>>(
            $"api/GlossaryApi/GetSupportedGlossaryLanguages/{_cachedEntityId}", GetCurrentCancellationToken()
        );
        if(supportedLanguagesResult.HasValue)
        {
            // Languages are sorted by display name and exposed as a read-only list.
            return ConvertGlossaryLanguageToLanguage(supportedLanguagesResult.Value).OrderBy(l => l.Name).ToList().AsReadOnly();
        }

        return new List<Language> {
            GetDefaultEnglishLanguage()
        };
    }

    private Language GetDefaultEnglishLanguage()
    {
        // Built locally, so the fallback does not depend on the language service.
        return new Language(AppResources.English, "Eng", "en", "eng", true, true);
    }

    internal async Task LoadData()
    {
        // Steps run in a fixed order: clear the cache, fetch languages, select one, then fetch
        // that language's terms. Clearing first makes search and clear-filter do nothing while a
        // load is in progress.
        if(_cachedEntityId == Guid.Empty)
        {
            return;
        }

        _cachedResults = null;
        SupportedLanguages = await GetSupportedLanguages();
        // Reset in finally, so an exception during selection cannot leave the setter's fetch
        // permanently suppressed.
        _isSelectingForLoad = true;
        try
        {
            SelectPreferredLanguage();
        }
        finally
        {
            _isSelectingForLoad = false;
        }
        var careLocationPreferences = await _preferencesService.GetOfflineCareLocationPreferencesAsync(_cachedEntityId)
            .ConfigureAwait(false);

        _cachedResults = await LoadGlossaryItemsForLanguage(SelectedLanguage);

        // Terms are shown only when the location's offline preferences list at least one glossary
        // library; otherwise the error text appears even if terms were fetched.
        if(!Equals(careLocationPreferences?.GlossaryLibraryIds, null) && careLocationPreferences.GlossaryLibraryIds.Any())
        {
            try
            {
                if(!Equals(_cachedResults, null))
                {
                    ShowGlossaryTerms(_cachedResults);
                    ErrorText = string.Empty;
                }
                else
                {
                    // Error text is assigned on the main thread because the awaits above use
                    // ConfigureAwait(false) and may resume elsewhere.
                    DeviceService.BeginInvokeOnMainThread(() => ErrorText = AppResources.GlossaryErrorText);
                }
            }
            catch(Exception ex)
            {
                await LogService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(),
                    ex);
                DeviceService.BeginInvokeOnMainThread(() => ErrorText = AppResources.GlossaryErrorText);
            }
        }
        else
        {
            DeviceService.BeginInvokeOnMainThread(() => ErrorText = AppResources.GlossaryErrorText);
        }
    }

    private IList<Language> ConvertGlossaryLanguageToLanguage(List<GlossaryLanguage> glossaryLanguages)
    {
        List<Language> languages = new();
        foreach(var item in glossaryLanguages)
        {
            // The API's code fills all three code fields, so later ISO 639-3 comparisons and
            // culture lookups use exactly what the server returned.
            languages.Add(new Language(item.LocalizedName, item.Code, item.Code, item.Code, true, true));
        }

        return languages;
    }

    private void ShowGlossaryTerms(IEnumerable<Knibblet> glossaryTerms)
    {
        // The comparer uses the selected language's culture and ignores case, so sorting follows
        // that language's alphabet.
        var ci = GlobalizationHelper.GetCultureFromLanguage(SelectedLanguage.ISO_639_3_Code);
        var comparer = Create(ci, true);
        List<GenericListViewItem> toBind = glossaryTerms
            .Select(term => new GenericListViewItem
            {
                Id = term.Id,
                Title = term.Title,
                GroupName = term.Title.Substring(0, 1),
                DefaultLanguageItemId = Equals(term.LocalizationKey, null)
                    ? Guid.Empty
                    : new Guid(term.LocalizationKey),
                HasCellSeparator = true
            })
            .OrderBy(x => x.GroupName, comparer)
            .ThenBy(x => x.Title, comparer)
            .ToList();

        // Within each letter group, the entry with the greatest title, which is the last row
        // shown, loses its separator. For example, in group "A" holding "Abdomen" and "Apgar",
        // only "Apgar" has HasCellSeparator set to false.
        toBind.GroupBy(l => l.GroupName).Select(g => g.OrderByDescending(c => c.Title, comparer).First()).ForEach(f => f.HasCellSeparator = false);

        // The list is replaced on the main thread; NoSearchResults becomes true when the filter
        // leaves nothing.
        DeviceService.BeginInvokeOnMainThread(() =>
        {
            GlossaryTerms = toBind;
            NoSearchResults = !GlossaryTerms.Any();
        });
    }

    private void ProcessNavigationParams(INavigationParameters parameters)
    {
        _cachedEntityId = (Guid)parameters["selectedEntityId"];
        _isMaternity = ((CareRecordType)parameters["careRecordType"]).Equals(CareRecordType.MaternityNotes);
        // Not awaited, so the selector's visibility is set whenever the request completes,
        // independent of LoadData.
        ShowLanguageSelector();
    }

    private async void ShowLanguageSelector()
    {
        if(ConnectivityService.NetworkAccess == NetworkAccess.Internet)
        {
            var isSupported = await _httpService.Get<bool>($"api/GlossaryApi/GetPortalIsSupported/{_cachedEntityId}/{_isMaternity}", GetCurrentCancellationToken());
            // A failed request hides the selector.
            ShouldShowLanguageSelector = isSupported.HasValue ? isSupported.Value : false;
        }
        else
        {
            ShouldShowLanguageSelector = false;
        }
    }

    private void InitialiseLanguagePicker()
    {
        SupportedLanguages = new List<Language> { _languageService.DefaultLanguage };
        SelectDefaultLanguage();
    }

    private void SelectPreferredLanguage()
    {
        // Matches on the ISO 639-3 code rather than by reference, because the supported languages
        // are new instances built from the API response.
        var preferredLanguage = _languageService.GetSelectedLanguage();

        if(SupportedLanguages?.Any(x => x.ISO_639_3_Code == preferredLanguage.ISO_639_3_Code) == true)
        {
            SelectedLanguage = SupportedLanguages.First(x => x.ISO_639_3_Code == preferredLanguage.ISO_639_3_Code);
        }
        else
        {
            SelectDefaultLanguage();
        }
    }

    private void SelectDefaultLanguage()
    {
        SelectedLanguage = _languageService.DefaultLanguage;
    }

    private void FilterByLanguageCode(Language selectedLanguage)
    {
        try
        {
            // Runs on the thread pool so the SelectedLanguage setter returns immediately while the
            // terms download.
            Task.Run(async () => await FilterByLanguageCodeAsync(selectedLanguage));
        }
        catch(Exception ex)
        {
            Task.Run(async () => await LogService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(), ex));
        }
    }

    private async Task FilterByLanguageCodeAsync(Language selectedLanguage)
    {
        // Search text is cleared because the new list is unfiltered. The finally block redraws
        // from whatever the cache holds, even after an exception.
        Busy = true;
        try
        {
            _cachedResults = await LoadGlossaryItemsForLanguage(selectedLanguage);
            SearchText = string.Empty;
            ErrorText = string.Empty;
        }
        catch(Exception ex)
        {
            await LogService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(), ex);
        }
        finally
        {
            RaisePropertyChanged(nameof(GlossaryTerms));
            ShowGlossaryTerms(_cachedResults);
            Busy = false;
        }
    }

    #endregion
}
