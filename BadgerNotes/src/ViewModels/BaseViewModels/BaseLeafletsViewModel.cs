using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BadgerNotes.Helpers;
using BadgerNotes.Models;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using Priderel.PatientPortal.ServiceModels.Leaflets;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Prism.Commands;
using Prism.Navigation;
using ReferenceLibraryXPlatform;

namespace BadgerNotes.ViewModels.BaseViewModels;

/// <summary>
/// Base of the pages that show one leaflet library (as a list or as a tree of its headings): the
/// library's leaflets in the chosen language, narrowed by a search, read from the server. A
/// leaflet opens at its address: a PDF in the app's viewer, anything else in the browser.
/// </summary>
public abstract class BaseLeafletsViewModel : BaseExternalLinkViewModel
{
    private readonly ILeafletService _leafletService;
    private readonly ILanguageService _languageService;
    private readonly IHttpService _httpService;

    private IList<Language> _supportedLanguages = new List<Language>();
    private Language _selectedLanguage;
    private string _searchText;
    private string _errorText = string.Empty;
    private bool _shouldShowLanguageSelector;
    private bool _shouldShowLanguageInfoPanel;
    private bool _hasNoLeaflets;
    private bool _leafletsDownloaded;
    private bool _isLoaded;

    protected Guid LibraryId { get; private set; }

    protected Guid EntityId { get; private set; }

    public IList<Language> SupportedLanguages
    {
        get => _supportedLanguages;
        set => SetProperty(ref _supportedLanguages, value);
    }

    /// <summary>
    /// Choosing another language, once the library has loaded, reads its leaflets again.
    /// </summary>
    public Language SelectedLanguage
    {
        get => _selectedLanguage;
        set
        {
            if (SetProperty(ref _selectedLanguage, value) && value is not null && _isLoaded)
            {
                ReloadLeaflets();
            }
        }
    }

    public string SearchText
    {
        get => _searchText;
        set => SetProperty(ref _searchText, value);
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

    public bool ShouldShowLanguageSelector
    {
        get => _shouldShowLanguageSelector;
        set => SetProperty(ref _shouldShowLanguageSelector, value);
    }

    public bool ShouldShowLanguageInfoPanel
    {
        get => _shouldShowLanguageInfoPanel;
        set => SetProperty(ref _shouldShowLanguageInfoPanel, value);
    }

    public bool HasNoLeaflets
    {
        get => _hasNoLeaflets;
        set => SetProperty(ref _hasNoLeaflets, value);
    }

    /// <summary>
    /// Set once each batch of leaflets is shown, and cleared before the next is read, so the page
    /// can go back to the top of a new list.
    /// </summary>
    public bool LeafletsDownloaded
    {
        get => _leafletsDownloaded;
        set => SetProperty(ref _leafletsDownloaded, value);
    }

    public DelegateCommand BackCommand { get; }

    public DelegateCommand OpenInfoModalCommand { get; }

    public DelegateCommand<string> SearchCommand { get; }

    public DelegateCommand ClearFilterCommand { get; }

    protected BaseLeafletsViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService, IAuthService authService, ILeafletService leafletService,
        ILanguageService languageService, IHttpService httpService, IBrowser browser, IDeviceInfo deviceInfo, IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer, logService, authService, browser, deviceInfo, analyticsLogger)
    {
        _leafletService = leafletService;
        _languageService = languageService;
        _httpService = httpService;

        BackCommand = new DelegateCommand(async () =>
        {
            await InvokeAsync(() => Navigation.GoBackAsync());
        }).ObservesCanExecute(() => CanExecute);

        OpenInfoModalCommand = new DelegateCommand(async () =>
        {
            await PopupService.ShowInformationPopup(AppResources.LeafletLanguageInfoMessage);
        });

        SearchCommand = new DelegateCommand<string>(async searchText =>
        {
            SearchText = searchText;
            await InvokeAsync(LoadLeafletsAsync);
        }).ObservesCanExecute(() => CanExecute);

        // The search box raises this once it has been emptied.
        ClearFilterCommand = new DelegateCommand(async () =>
        {
            await InvokeAsync(LoadLeafletsAsync);
        }).ObservesCanExecute(() => CanExecute);
    }

    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        LibraryId = (Guid)parameters["PrimaryLibraryId"];
        EntityId = (Guid)parameters["selectedEntityId"];
        Title = parameters.GetValue<string>("viewTitle");

        await InvokeAsync(async () =>
        {
            await LoadLanguagesAsync();
            await LoadLeafletsAsync();
        });
        _isLoaded = true;

        await base.OnNavigatedToNewAsync(parameters);
    }

    /// <summary>
    /// The languages the library's leaflets are written in. The app's language is chosen when the
    /// library has it, else the default one, and the info panel then says so; with a single
    /// language there is nothing to choose.
    /// </summary>
    private async Task LoadLanguagesAsync()
    {
        var codes = ConnectivityService.NetworkAccess == NetworkAccess.Internet
            ? await _leafletService.GetLeafletLibraryLanguagesAsync(LibraryId, EntityId, GetCurrentCancellationToken())
            : Enumerable.Empty<string>();
        SupportedLanguages = _languageService.GetLanguagesForIso6393LanguageCodes(codes);

        var appLanguage = SupportedLanguages.FirstOrDefault(language => language.ISO_639_3_Code == _languageService.GetSelectedLanguage().ISO_639_3_Code);
        ShouldShowLanguageSelector = SupportedLanguages.Count > 1;
        ShouldShowLanguageInfoPanel = appLanguage is null && !ShouldShowLanguageSelector;
        SelectedLanguage = appLanguage
            ?? SupportedLanguages.FirstOrDefault(language => language.ISO_639_3_Code == _languageService.DefaultLanguage.ISO_639_3_Code)
            ?? _languageService.DefaultLanguage;
    }

    /// <summary>
    /// The leaflets are only held by the server, so offline the page shows the loading error.
    /// </summary>
    internal async Task LoadLeafletsAsync()
    {
        Busy = true;
        LeafletsDownloaded = false;

        if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            ErrorText = AppResources.LeafletsLoadingError;
            HasNoLeaflets = false;
            ShowLeaflets(new List<LeafletItem>());
            Busy = false;
            return;
        }

        var items = await _leafletService.GetLeafletItemsAsync(LibraryId, EntityId, SelectedLanguage.ISO_639_3_Code, SearchText, GetCurrentCancellationToken());
        ErrorText = string.Empty;
        HasNoLeaflets = !items.Any();
        ShowLeaflets(items);
        LeafletsDownloaded = true;

        Busy = false;
    }

    /// <summary>
    /// Shows the library's items as the page lays them out.
    /// </summary>
    protected abstract void ShowLeaflets(List<LeafletItem> items);

    /// <summary>
    /// The name of the language of an ISO 639-3 code, for the leaflet links.
    /// </summary>
    protected string LanguageName(string code) => _languageService.GetLanguageForIso6393LanguageCode(code).Name;

    /// <summary>
    /// Opens the leaflet, or its default-language version when the id is that one's.
    /// </summary>
    protected async Task OpenLeafletAsync(LeafletItem leaflet, Guid id)
    {
        if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            await PopupService.ShowInformationPopup(AppResources.GeneralOfflineWarning);
            return;
        }

        var isDefaultLanguage = leaflet.Id != id && leaflet.DefaultLeaflet?.Id == id;
        var url = isDefaultLanguage ? leaflet.DefaultLeaflet.URL : leaflet.Detail?.Url;
        var title = isDefaultLanguage ? leaflet.DefaultLeaflet.Title : leaflet.Title;
        var type = (KnibbletType)(isDefaultLanguage ? leaflet.DefaultLeaflet.KnibbletType : leaflet.KnibbletType);

        if (string.IsNullOrWhiteSpace(url))
        {
            await PopupService.ShowInformationPopup(AppResources.ErrorOpeningBrowser);
            return;
        }

        url = KnibbletHelper.BuildKnibbletUrl(url, type, _httpService.BaseUrl);
        if (url.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
        {
            await Navigation.NavigateAsync("PdfViewerPage", new NavigationParameters
            {
                { "pdfUrl", url },
                { "pdfTitle", title }
            });
        }
        else
        {
            await OpenLink(url);
        }
    }

    /// <summary>
    /// async void because a property setter starts it; InvokeAsync reports its failures.
    /// </summary>
    private async void ReloadLeaflets() => await InvokeAsync(LoadLeafletsAsync);
}
