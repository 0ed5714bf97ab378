/*
 * On arrival, reads the pregnancy id and entry number and loads that entry's overview. It then
 * requests each recommended leaflet from the reference library and keeps the non-null ones, both
 * as leaflets and as one list group titled with the page title. Tapping a leaflet finds it by id
 * among the kept leaflets, checks for internet and an address, builds the full address and opens
 * it. Any failure while loading is logged and puts the page in its error state. AreLeafletsVisible
 * is raised whenever Busy or HasError changes, since it is computed from both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BadgerNotes.Helpers;
using BadgerNotes.Models.Shared;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Prism.Commands;
using Prism.Navigation;
using ReferenceLibraryXPlatform;

namespace BadgerNotes.ViewModels;

/// <summary>
/// The leaflets recommended for one timeline entry: the entry's overview names them, the reference
/// library holds them. A leaflet opens at its address (a chart's joined to the server's, as the
/// library builds it): a PDF in the app's viewer, anything else in the browser.
/// </summary>
public class RecommendedReadingPageViewModel : BaseExternalLinkViewModel
{
    private readonly IPregnancyPlannerService _pregnancyPlannerService;
    private readonly IReferenceLibraryControllerService _referenceLibraryControllerService;
    private readonly IHttpService _httpService;

    /// <summary>
    /// The leaflets behind the shown list, kept so a tapped id can be matched back to its leaflet.
    /// Each load replaces the list.
    /// </summary>
    private List<Knibblet> _leaflets = new();
    private GenericListViewGroup _recommendedReading = new();
    private string _subTitle;
    private bool _hasError;
    private bool _hasNoRecommendedReading;

    public string SubTitle
    {
        get => _subTitle;
        set => SetProperty(ref _subTitle, value);
    }

    public GenericListViewGroup RecommendedReading
    {
        get => _recommendedReading;
        set
        {
            if (SetProperty(ref _recommendedReading, value))
            {
                // Computed from the new group's items. An entry with no leaflets, or whose
                // leaflets all came back null, therefore shows the empty state.
                HasNoRecommendedReading = !value.Items.Any();
            }
        }
    }

    /// <summary>
    /// Settable because the leaflet view binds it both ways.
    /// </summary>
    public bool HasNoRecommendedReading
    {
        get => _hasNoRecommendedReading;
        set => SetProperty(ref _hasNoRecommendedReading, value);
    }

    public bool HasError
    {
        get => _hasError;
        set
        {
            if (SetProperty(ref _hasError, value))
            {
                RaisePropertyChanged(nameof(AreLeafletsVisible));
            }
        }
    }

    /// <summary>
    /// Leaflets show only once loading has finished without failing.
    /// </summary>
    public bool AreLeafletsVisible => !HasError && !Busy;

    public DelegateCommand BackCommand { get; }

    /// <summary>
    /// The parameter is the leaflet's id. Settable because the leaflet view binds it both ways.
    /// </summary>
    public DelegateCommand<string> OpenLeafletCommand { get; set; }

    public RecommendedReadingPageViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService, IAuthService authService,
        IPregnancyPlannerService pregnancyPlannerService, IReferenceLibraryControllerService referenceLibraryControllerService,
        IHttpService httpService, IBrowser browser, IDeviceInfo deviceInfo, IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer, logService, authService, browser, deviceInfo, analyticsLogger)
    {
        _pregnancyPlannerService = pregnancyPlannerService;
        _referenceLibraryControllerService = referenceLibraryControllerService;
        _httpService = httpService;

        BackCommand = new DelegateCommand(async () =>
        {
            await InvokeAsync(() => Navigation.GoBackAsync(new NavigationParameters { { "useModalNavigation", true } }));
        }).ObservesCanExecute(() => CanExecute);

        OpenLeafletCommand = new DelegateCommand<string>(async id =>
        {
            // The view passes the id as text, so each leaflet's Guid is compared through ToString.
            // An id that matches no leaflet does nothing.
            var leaflet = _leaflets.FirstOrDefault(knibblet => knibblet.Id.ToString() == id);
            if (leaflet is not null)
            {
                await InvokeAsync(() => OpenLeafletAsync(leaflet));
            }
        }).ObservesCanExecute(() => CanExecute);

        // The page listens to its own PropertyChanged so that AreLeafletsVisible is raised each
        // time Busy changes.
        PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(Busy))
            {
                RaisePropertyChanged(nameof(AreLeafletsVisible));
            }
        };
    }

    /// <summary>
    /// Expects the pregnancy ("selectedEntityId"), the entry's number ("carePlanEntryNumber") and
    /// its titles ("viewTitle", "viewSubTitle").
    /// </summary>
    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        // A missing title key gives a null title. A missing or mistyped id or entry number makes
        // the casts below throw inside the try, which ends in the error state.
        Title = parameters.GetValue<string>("viewTitle");
        SubTitle = parameters.GetValue<string>("viewSubTitle");

        Busy = true;
        try
        {
            // Any exception from the load, including a missing overview, is logged and shown as an
            // error rather than rethrown.
            await LoadDataAsync((Guid)parameters["selectedEntityId"], (int)parameters["carePlanEntryNumber"]);
        }
        catch (Exception ex)
        {
            await LogService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(), ex);
            HasError = true;
        }

        Busy = false;
        await base.OnNavigatedToNewAsync(parameters);
    }

    /// <summary>
    /// The overview is refreshed from the server when online, else read from the offline copy.
    /// </summary>
    private async Task LoadDataAsync(Guid entityId, int entryNumberKey)
    {
        // A null overview throws, so the caller's catch shows the error state instead of an empty
        // list.
        var overview = await _pregnancyPlannerService.GetSingleOverviewAsync(entityId, entryNumberKey, GetCurrentCancellationToken())
                       ?? throw new InvalidOperationException($"No overview for entry {entryNumberKey}");

        // A missing leaflet list is treated as empty, and each id is requested with its
        // description included.
        var requests = (overview.RecommendedLeaflets ?? new List<Guid>()).Select(id => new ClientKnibbletRequest(id, ContentOptions.IncludeDescription));
        // Leaflets the library returns as null are dropped, so the list can be shorter than the
        // overview's.
        _leaflets = (await _referenceLibraryControllerService.GetKnibbletsAsync(requests)).Where(knibblet => knibblet is not null).ToList();

        // The group takes the page title as it stands now; OnNavigatedToNewAsync set it before
        // loading.
        RecommendedReading = new GenericListViewGroup(Title, _leaflets.Select(knibblet => new GenericListViewItem
        {
            Id = knibblet.Id,
            Title = knibblet.Title,
            Content = knibblet.Description,
            Url = knibblet.Url,
            HasCellSeparator = true
        }).ToList());
    }

    private async Task OpenLeafletAsync(Knibblet leaflet)
    {
        // An offline device, or a leaflet with a blank address, gets an information popup instead
        // of any navigation.
        if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            await PopupService.ShowInformationPopup(AppResources.GeneralOfflineWarning);
            return;
        }

        if (string.IsNullOrWhiteSpace(leaflet.Url))
        {
            await PopupService.ShowInformationPopup(AppResources.ErrorOpeningBrowser);
            return;
        }

        // Built from the leaflet's stored address, its type and the HTTP service's base address.
        var url = KnibbletHelper.BuildKnibbletUrl(leaflet.Url, leaflet.KnibbletType, _httpService.BaseUrl);
        // Only the built address's ending picks the viewer, without regard to case. For example,
        // ".../guide.PDF" opens the PDF viewer page, while ".../guide.pdf?x=1" goes to the
        // browser.
        if (url.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
        {
            await Navigation.NavigateAsync("PdfViewerPage", new NavigationParameters
            {
                { "pdfUrl", url },
                { "pdfTitle", leaflet.Title }
            });
        }
        else
        {
            await OpenLink(url);
        }
    }
}
