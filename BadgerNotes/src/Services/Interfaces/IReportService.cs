using BadgerNotes.Data.Models.Interfaces;
using Priderel.PatientPortal.ServiceModels.Reports;

namespace BadgerNotes.Services.Interfaces;

/// <summary>
/// Contract for report lists, report content and the renderer stylesheet. refreshFromServer chooses
/// between checking the server for updates and using what is already held offline. Report type ids
/// are passed as strings even where they hold a guid, and reportQueryId may be null. The offline
/// lookup needs no token and returns a list, so callers should expect it to be empty when nothing
/// is stored.
/// </summary>
public interface IReportService
{
  /// <summary>
  /// Gets the report types and all updated reports from the server based on the <paramref name="isMaternityReports"/> flag.
  /// </summary>
  /// <param name="isMaternityReports">Flag to fetch maternity reports.</param>
  /// <param name="refreshFromServer">if set to <c>true</c> [refresh from server].</param>
  /// <param name="entityId">The entity id of the user to fetch reports for.</param>
  /// <param name="cancellationToken">Cancellation token which will cancel the request.</param>
  Task<List<IOfflineReportTypeDetail>> UpdateAllReportsAsync(Guid entityId, bool isMaternityReports,
    bool refreshFromServer, CancellationToken cancellationToken);

  /// <summary>
  /// Downloads the requested report for the given report type and offline storage
  /// </summary>
  /// <param name="isMaternityReports">whether we're looking for maternity reports</param>
  /// <param name="entityId">The entity id of the user we're downloading a report for.</param>
  /// <param name="refreshFromServer">Whether we want to see if any updated ones are available.</param>
  /// <param name="reportTypeId">the report type string as returned by the API [listED in the report model].</param>
  /// <param name="reportQueryId">the guid of a report query as returned by the API. Can be null.</param>
  /// <param name="cancellationToken">Cancellation token which will cancel the request.</param>
  Task<ReportResponseModel?> DownloadReportAsync(bool isMaternityReports, Guid entityId, string reportTypeId,
    Guid? reportQueryId, bool refreshFromServer, CancellationToken cancellationToken);

  /// <summary>
  /// downloads the report renderer css and stores it in our file system
  /// </summary>
  /// <param name="entityId">the entityId of the user we want the css for</param>
  /// <param name="cancellationToken">Cancellation token which will cancel the request.</param>
  Task DownloadReportRendererCssAsync(Guid entityId, CancellationToken cancellationToken);

  /// <summary>
  /// Attempts to get reports offline that match a given report type, as a report response model
  /// </summary>
  /// <param name="reportTypeId">the report type id to get. As a guid in string format</param>
  /// <param name="entityId">the entity id of the userto get reports for</param>
  Task<List<ReportResponseModel>> GetOfflineReportsForReportTypeAsync(string reportTypeId, Guid entityId);
}
