/*
 * On arrival, reads the report type, care record type and title, then loads the list without
 * refreshing. A load reads the offline reports of that type for the current care record, sorts
 * them by order and builds fresh report models. A pull first asks the server to update all of the
 * record's reports, when online. Tapping a report opens the report page with that report and the
 * care record type.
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
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels;

/// <summary>
/// The reports of one report type, as held offline for the selected care record, in their order;
/// a pull refreshes them from the server first.
/// </summary>
public class ReportsOfSameTypePageViewModel : AppBaseViewModel
{
    private readonly IReportService _reportService;

    /// <summary>
    /// Starts empty so HasNoReports can read Count before the first load.
    /// </summary>
    private List<ReportModel> _reportsList = new();
    private string _reportTypeId;
    private CareRecordType _careRecordType;
    private bool _isRefreshing;
    private string _errorText = string.Empty;

    public List<ReportModel> ReportsList
    {
        get => _reportsList;
        set
        {
            if (SetProperty(ref _reportsList, value))
            {
                // HasNoReports is computed, so it is raised here each time the list is replaced.
                RaisePropertyChanged(nameof(HasNoReports));
            }
        }
    }

    public bool HasNoReports => ReportsList.Count == 0;

    public bool IsRefreshing
    {
        get => _isRefreshing;
        set => SetProperty(ref _isRefreshing, value);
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

    public DelegateCommand BackCommand { get; }

    public DelegateCommand RefreshCommand { get; }

    public DelegateCommand<ReportModel> ViewReportCommand { get; }

    public ReportsOfSameTypePageViewModel(IBaseServiceContainer baseServiceContainer,
                                          ILogService logService,
                                          IAuthService authService,
                                          IReportService reportService,
                                          IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        _reportService = reportService;

        BackCommand = new DelegateCommand(async () =>
        {
            await InvokeAsync(() => Navigation.GoBackAsync());
        }).ObservesCanExecute(() => CanExecute);

        // IsRefreshing is cleared after the load so the pull-to-refresh indicator stops, whether
        // or not the load changed anything.
        RefreshCommand = new DelegateCommand(async () =>
        {
            await InvokeAsync(() => LoadDataAsync(true));
            IsRefreshing = false;
        });

        ViewReportCommand = new DelegateCommand<ReportModel>(async report =>
        {
            await InvokeAsync(() => ViewReportAsync(report));
        }).ObservesCanExecute(() => CanExecute);
    }

    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        // Direct casts: a missing or mistyped reportType, careRecordType or reportName parameter
        // throws here, before any load.
        _reportTypeId = (string)parameters["reportType"];
        _careRecordType = (CareRecordType)parameters["careRecordType"];
        Title = (string)parameters["reportName"];

        await InvokeAsync(() => LoadDataAsync(false));
        await base.OnNavigatedToNewAsync(parameters);
    }

    /// <summary>
    /// A refresh asks the server for the care record's reports first (online only); the list is
    /// then read from the offline copy.
    /// </summary>
    internal async Task LoadDataAsync(bool refresh)
    {
        Busy = true;
        var entityId = GetCurrentEntityId();

        // Offline, a refresh skips the server and only rereads the offline copy.
        if (refresh && ConnectivityService.NetworkAccess == NetworkAccess.Internet)
        {
            // The second argument is true only for maternity notes records. The update covers all
            // of the record's reports, not just this report type.
            await _reportService.UpdateAllReportsAsync(entityId, _careRecordType == CareRecordType.MaternityNotes, true, GetCurrentCancellationToken());
        }

        var reports = await _reportService.GetOfflineReportsForReportTypeAsync(_reportTypeId, entityId);
        // Sorted by Order ascending. Ties keep their incoming order, because OrderBy is stable.
        ReportsList = reports.OrderBy(report => report.Order)
            .Select(report => new ReportModel(report.ReportTypeId, report.Name, report.Order, report.ReportQueryId))
            .ToList();

        Busy = false;
    }

    internal async Task ViewReportAsync(ReportModel report)
    {
        // A null report from the view does nothing.
        if (report is null)
        {
            return;
        }

        Busy = true;

        await Navigation.NavigateAsync("ReportPage", new NavigationParameters
        {
            { "reportModel", report },
            { "careRecordType", _careRecordType }
        });

        Busy = false;
    }
}
