using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Models.Leaflets;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels;

/// <summary>
/// The leaflets tab of the library: the leaflet libraries of the selected care record (its
/// knibblet groups, kept offline). A maternity library opens as a tree of its headings, a baby
/// record's as a list.
/// </summary>
public class LeafletLibrarySelectionViewModel : AppBaseViewModel, IActiveAware
{
    private readonly ILeafletService _leafletService;

    private List<LeafletListItemModel> _libraryKnibbletGroups = new();
    private string _errorText = string.Empty;
    private Guid _entityId;
    private CareRecordType _careRecordType;
    private bool _isActive;

    public List<LeafletListItemModel> LibraryKnibbletGroups
    {
        get => _libraryKnibbletGroups;
        set
        {
            if (SetProperty(ref _libraryKnibbletGroups, value))
            {
                RaisePropertyChanged(nameof(HasNoItems));
            }
        }
    }

    public bool HasNoItems => LibraryKnibbletGroups.Count == 0;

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

    public bool IsActive
    {
        get => _isActive;
        set
        {
            if (SetProperty(ref _isActive, value))
            {
                IsActiveChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public event EventHandler IsActiveChanged;

    public DelegateCommand<LeafletListItemModel> ViewLibraryCommand { get; }

    public LeafletLibrarySelectionViewModel(IBaseServiceContainer baseServiceContainer,
                                            ILogService logService,
                                            IAuthService authService,
                                            ILeafletService leafletService,
                                            IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        _leafletService = leafletService;

        ViewLibraryCommand = new DelegateCommand<LeafletListItemModel>(async library =>
        {
            await InvokeAsync(() => ViewLibraryAsync(library));
        }).ObservesCanExecute(() => CanExecute);

        IsActiveChanged += OnIsActiveChanged;
    }

    /// <summary>
    /// Called by the library page with its own parameters: both are required.
    /// </summary>
    public override void Initialize(INavigationParameters parameters)
    {
        base.Initialize(parameters);
        _entityId = (Guid)parameters["selectedEntityId"];
        _careRecordType = (CareRecordType)parameters["careRecordType"];
    }

    public override void Destroy()
    {
        IsActiveChanged -= OnIsActiveChanged;
        base.Destroy();
    }

    /// <summary>
    /// async void because it handles IsActiveChanged: the libraries are read each time the tab is
    /// shown.
    /// </summary>
    public async void OnIsActiveChanged(object sender, EventArgs e)
    {
        if (IsActive)
        {
            await InvokeAsync(LoadDataAsync);
        }
    }

    /// <summary>
    /// The service refreshes the groups from the server when online and due, and answers with the
    /// stored ones.
    /// </summary>
    internal async Task LoadDataAsync()
    {
        Busy = true;

        var groups = await _leafletService.GetKnibbletGroupsAsync(_entityId, ConnectivityService.NetworkAccess, GetCurrentCancellationToken(), _careRecordType);
        LibraryKnibbletGroups = groups.Select(group => new LeafletListItemModel(group.PrimaryLibraryId, group.Title)).ToList();

        Busy = false;
    }

    internal async Task ViewLibraryAsync(LeafletListItemModel library)
    {
        if (library is null)
        {
            return;
        }

        Busy = true;

        var page = _careRecordType == CareRecordType.MaternityNotes ? "LeafletsTreeViewPage" : "LeafletsPage";
        await Navigation.NavigateAsync(page, new NavigationParameters
        {
            { "PrimaryLibraryId", library.PrimaryLibraryId },
            { "selectedEntityId", _entityId },
            { "careRecordType", _careRecordType },
            { "viewTitle", library.Title }
        });

        Busy = false;
    }
}
