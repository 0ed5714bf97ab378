using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using Microsoft.Maui.Networking;
using Priderel.PatientPortal.ServiceModels.Reports;

namespace BadgerNotes.Services;

/// <summary>
/// Keeps each report type of a care record offline with its reports: the server's summaries, and
/// the content of each report once it has been downloaded. Routes, Maternity or Neonatal by the
/// flag: api/ReportApi/Get{Maternity|Neonatal}ReportTypes/{entityId},
/// api/ReportApi/Get{Maternity|Neonatal}Report/{entityId}/{reportTypeId}[/{reportQueryId}] and
/// api/ReportApi/GetReportRendererCss/{entityId}.
/// </summary>
public class ReportService(IHttpService httpService, IReportRepository reportRepository, IFileService fileService, IConnectivity connectivity) : IReportService
{
    /// <summary>
    /// The offline file key of the report renderer's stylesheet, which the report page reads.
    /// </summary>
    public const string ReportRendererCssOfflineFileKeyAppOverride = "ReportRendererCssAppOverride";

    public async Task<List<IOfflineReportTypeDetail>> UpdateAllReportsAsync(Guid entityId, bool isMaternityReports, bool refreshFromServer, CancellationToken cancellationToken)
    {
        if (refreshFromServer && connectivity.NetworkAccess == NetworkAccess.Internet)
        {
            var response = await httpService.Post<List<ReportTypeDetailsResponseModel>>($"api/ReportApi/Get{Area(isMaternityReports)}ReportTypes/{entityId}", new Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);
            if (response.Success && !cancellationToken.IsCancellationRequested)
            {
                foreach (var reportType in response.Value)
                {
                    // A report keeps its downloaded content while the server still lists the same
                    // version of it; a new or changed report is held as its summary until opened.
                    var held = await GetOfflineReportsForReportTypeAsync(reportType.ReportTypeId, entityId).ConfigureAwait(false);
                    var reports = (reportType.ReportSummaries ?? new()).Select(summary =>
                        held.FirstOrDefault(r => r.ReportQueryId == summary.ReportQueryId && r.Version == summary.Version)
                        ?? new ReportResponseModel(summary.EntityId, summary.ReportTypeId, summary.Name, null, summary.CreatedOnUtc,
                            summary.CreatedOnLocalFormatted, summary.Order, summary.Version, false, summary.ReportQueryId, summary.ReportDate)).ToList();

                    await reportRepository.DeleteAsync(reportType.ReportTypeId, entityId).ConfigureAwait(false);
                    await reportRepository.InsertAsync(entityId, reportType, reports).ConfigureAwait(false);
                }

                // Report types the server no longer lists are dropped.
                foreach (var gone in (await reportRepository.GetReportDetailsListAsync(entityId).ConfigureAwait(false) ?? new())
                             .Where(held => response.Value.All(r => r.ReportTypeId != held.ReportTypeId)))
                    await reportRepository.DeleteAsync(gone.ReportTypeId, entityId).ConfigureAwait(false);
            }
        }

        return (await reportRepository.GetReportDetailsListAsync(entityId).ConfigureAwait(false) ?? new()).OrderBy(t => t.Order).ToList();
    }

    /// <summary>
    /// Returns the stored copy unless a refresh is asked for and the server answers; null when no
    /// content is held for the report.
    /// </summary>
    public async Task<ReportResponseModel?> DownloadReportAsync(bool isMaternityReports, Guid entityId, string reportTypeId, Guid? reportQueryId, bool refreshFromServer, CancellationToken cancellationToken)
    {
        var held = await GetOfflineReportsForReportTypeAsync(reportTypeId, entityId).ConfigureAwait(false);
        var index = held.FindIndex(r => r.ReportQueryId == reportQueryId);
        var report = index < 0 ? null : held[index];

        if (refreshFromServer && connectivity.NetworkAccess == NetworkAccess.Internet)
        {
            var path = $"api/ReportApi/Get{Area(isMaternityReports)}Report/{entityId}/{reportTypeId}" + (reportQueryId is null ? "" : $"/{reportQueryId}");
            var response = await httpService.Post<ReportResponseModel>(path, new Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);
            if (response.Success && response.Value != null && !cancellationToken.IsCancellationRequested)
            {
                report = response.Value;
                if (index >= 0)
                {
                    held[index] = report;
                    await reportRepository.UpdateReportTypeDetailsAsync(entityId, reportTypeId, held).ConfigureAwait(false);
                }
            }
        }

        return report?.HtmlContent is null ? null : report;
    }

    public async Task DownloadReportRendererCssAsync(Guid entityId, CancellationToken cancellationToken)
        => await fileService.DownloadFileAsync($"api/ReportApi/GetReportRendererCss/{entityId}", ReportRendererCssOfflineFileKeyAppOverride, cancellationToken).ConfigureAwait(false);

    public async Task<List<ReportResponseModel>> GetOfflineReportsForReportTypeAsync(string reportTypeId, Guid entityId)
        => await reportRepository.HasReportTypeDetailsAsync(entityId, reportTypeId).ConfigureAwait(false)
            ? await reportRepository.GetReportsForReportTypeAsync(reportTypeId, entityId).ConfigureAwait(false) ?? new()
            : new();

    private static string Area(bool isMaternityReports) => isMaternityReports ? "Maternity" : "Neonatal";
}
