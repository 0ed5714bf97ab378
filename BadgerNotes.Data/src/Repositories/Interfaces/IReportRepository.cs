/*
 * Declares asynchronous storage of report type details and their reports per entity, keyed by a
 * string report type id and an entity Guid.
 */
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Models.Interfaces;
using Priderel.PatientPortal.ServiceModels.Reports;

namespace BadgerNotes.Data.Repositories.Interfaces
{
    public interface IReportRepository
    {
        Task<List<IOfflineReportTypeDetail>?> GetReportDetailsListAsync(Guid entityId);

        Task<bool> HasReportTypeDetailsAsync(Guid entityId, string reportTypeId);

        /// <summary>
        /// Stores one report type's details together with its reports for the given entity.
        /// </summary>
        Task InsertAsync(Guid entityId, ReportTypeDetailsResponseModel reportOfType,
            List<ReportResponseModel> reports);

        Task<IOfflineReportTypeDetail?> GetReportofTypeAsync(string reportTypeId, Guid entityId);

        Task<List<ReportResponseModel>?> GetReportsForReportTypeAsync(string reportTypeId, Guid entityId);

        Task UpdateReportTypeDetailsAsync(Guid entityId, string reportTypeId,
            List<ReportResponseModel> reports);

        Task DeleteAsync(string reportTypeId, Guid entityId);
        /// <summary>
        /// Takes no keys, unlike DeleteAsync above, which names one report type and one entity.
        /// </summary>
        Task DeleteReportsAsync();
    }
}
