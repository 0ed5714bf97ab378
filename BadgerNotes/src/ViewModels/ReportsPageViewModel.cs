/*
 * Loads and opens the report types of one care record. The record id, its type and the
 * baby-reports access flag come from navigation parameters, read by Initialize, by
 * OnNavigatedToNewAsync and, when the main tabs switch records, by OnNavigatedToAsync. The last
 * two then call LoadDataAsync, which fills ReportSummaryItems from the report service. Each time
 * the tab becomes active, IsActiveChanged fires and the data is loaded again. Picking a type runs
 * ViewReportOfTypeAsync, which chooses the next page from the type's report count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Models.Reports;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Microsoft.Maui.Networking;
using Prism;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels;

/// <summary>
/// The reports tab: the report types of the selected care record, kept offline with their
/// reports. A maternity record always has its reports; a baby record only when the user has
/// access to them. A type holding one report opens it; any other lists its reports.
/// </summary>
public class ReportsPageViewModel : AppBaseViewModel, IActiveAware
{
    private readonly IReportService _reportService;

    /// <summary>
    /// Starts empty so the view has a list to bind before the first load finishes.
    /// </summary>
    private List<ReportOfTypeModel> _reportSummaryItems = new();
    private Guid _entityId;
    private CareRecordType _careRecordType;
    /// <summary>
    /// Read again on every ReadParameters call; a missing key reads as false, so it does not keep
    /// an earlier true.
    /// </summary>
    private bool _hasBabyCareRecordReportsAccess;
    private bool _isActive;

    public List<ReportOfTypeModel> ReportSummaryItems
    {
        get => _reportSummaryItems;
        set => SetProperty(ref _reportSummaryItems, value);
    }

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

    public DelegateCommand<ReportOfTypeModel> ViewReportOfTypeCommand { get; }

    public ReportsPageViewModel(IBaseServiceContainer baseServiceContainer,
                                ILogService logService,
                                IAuthService authService,
                                IReportService reportService,
                                IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        _reportService = reportService;

        ViewReportOfTypeCommand = new DelegateCommand<ReportOfTypeModel>(async item =>
        {
            await InvokeAsync(() => ViewReportOfTypeAsync(item));
        }).ObservesCanExecute(() => CanExecute);

        // Unsubscribed in Destroy so the handler does not outlive the page.
        IsActiveChanged += OnIsActiveChanged;
    }

    public override void Initialize(INavigationParameters parameters)
    {
        base.Initialize(parameters);
        ReadParameters(parameters);
    }

    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        ReadParameters(parameters);
        await InvokeAsync(LoadDataAsync);
        await base.OnNavigatedToNewAsync(parameters);
    }

    /// <summary>
    /// The main tabs pass the parameters on again when another care record is chosen: the reports
    /// of the new record are loaded then.
    /// </summary>
    public override async Task OnNavigatedToAsync(INavigationParameters parameters)
    {
        // Reloads only for a new navigation that names a different record. Going back, or passing
        // the same id again, keeps the shown list.
        if (parameters.GetNavigationMode() == NavigationMode.New && parameters.ContainsKey("selectedEntityId")
            && (Guid)parameters["selectedEntityId"] != _entityId)
        {
            // Done before the new record's parameters are read, so the earlier load's token is no
            // longer the current one.
            ReleaseCurrentCancellationToken();
            ReadParameters(parameters);
            await InvokeAsync(LoadDataAsync);
        }

        await base.OnNavigatedToAsync(parameters);
    }

    public override void Destroy()
    {
        IsActiveChanged -= OnIsActiveChanged;
        base.Destroy();
    }

    /// <summary>
    /// async void because it handles IsActiveChanged: the reports are refreshed each time the tab
    /// is shown.
    /// </summary>
    public async void OnIsActiveChanged(object sender, EventArgs e)
    {
        // The tab can become active before any parameters have arrived; with no record id there is
        // nothing to load.
        if (IsActive && _entityId != Guid.Empty)
        {
            await InvokeAsync(LoadDataAsync);
        }
    }

    private void ReadParameters(INavigationParameters parameters)
    {
        // A key that is absent keeps the earlier value, so a partial set of parameters does not
        // clear the record or its type.
        if (parameters.ContainsKey("selectedEntityId"))
        {
            _entityId = (Guid)parameters["selectedEntityId"];
        }

        if (parameters.ContainsKey("careRecordType"))
        {
            _careRecordType = (CareRecordType)parameters["careRecordType"];
        }

        _hasBabyCareRecordReportsAccess = parameters.GetValue<bool>("hasBabyCareRecordReportsAccess");
    }

    /// <summary>
    /// Online, the report types are refreshed from the server (and the renderer's stylesheet the
    /// report page needs); offline, the stored ones are shown.
    /// </summary>
    internal async Task LoadDataAsync()
    {
        var isMaternity = _careRecordType == CareRecordType.MaternityNotes;

        // For example, a baby record whose flag is false gets an empty list without any call to
        // the service, and Busy is never set.
        if (!isMaternity && !_hasBabyCareRecordReportsAccess)
        {
            ReportSummaryItems = new List<ReportOfTypeModel>();
            return;
        }

        Busy = true;
        var token = GetCurrentCancellationToken();
        var isOnline = ConnectivityService.NetworkAccess == NetworkAccess.Internet;

        var reportTypes = await _reportService.UpdateAllReportsAsync(_entityId, isMaternity, isOnline, token);
        if (isOnline)
        {
            await _reportService.DownloadReportRendererCssAsync(_entityId, token);
        }

        // The token was taken at the start. If it has been cancelled, for instance because another
        // record was chosen meanwhile, these results are dropped so they cannot replace the newer
        // record's list.
        if (!token.IsCancellationRequested)
        {
            ReportSummaryItems = reportTypes.Select(type => new ReportOfTypeModel(type.ReportTypeId, type.Name, type.ReportsCount)).ToList();
        }

        Busy = false;
    }

    internal async Task ViewReportOfTypeAsync(ReportOfTypeModel reportOfType)
    {
        if (reportOfType is null)
        {
            return;
        }

        Busy = true;

        // Only stored reports are read here, so this relies on the stored reports for the type
        // matching its count; Single needs exactly one.
        if (reportOfType.ReportCount == 1)
        {
            var report = (await _reportService.GetOfflineReportsForReportTypeAsync(reportOfType.ReportTypeId, _entityId)).Single();
            await Navigation.NavigateAsync("ReportPage", new NavigationParameters
            {
                { "reportModel", new ReportModel(report.ReportTypeId, report.Name, report.Order, report.ReportQueryId) },
                { "careRecordType", _careRecordType }
            });
        }
        else
        {
            // Any count other than one, zero included, leads to the list of the type's reports.
            await Navigation.NavigateAsync("ReportsOfSameTypePage", new NavigationParameters
            {
                { "reportType", reportOfType.ReportTypeId },
                { "reportName", reportOfType.Title },
                { "careRecordType", _careRecordType }
            });
        }

        Busy = false;
    }
}
