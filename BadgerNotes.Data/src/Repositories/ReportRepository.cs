/*
 * Caches report lists per entity and report type in OfflineReportTypeDetails, storing each type's
 * reports as one JSON text column together with their count. InsertAsync writes rows,
 * UpdateReportTypeDetailsAsync changes them in place, DeleteAsync removes one type and
 * DeleteReportsAsync removes all. HasReportTypeDetailsAsync lets a caller choose between insert
 * and update. Reads return stored rows through IOfflineReportTypeDetail, and
 * GetReportsForReportTypeAsync parses the JSON back into report models.
 */
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Data.Services.Interfaces;
using Priderel.PatientPortal.ServiceModels.Reports;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BadgerNotes.Data.Repositories
{
    public class ReportRepository : IReportRepository
    {
        private readonly IDatabaseContextService _databaseContextService;
        public ReportRepository(IDatabaseContextService databaseContextService)
        {
            _databaseContextService = databaseContextService;
        }

        public async Task<List<IOfflineReportTypeDetail>> GetReportDetailsListAsync(Guid entityId)
        {
            var items = await _databaseContextService.QueryAsync<OfflineReportTypeDetails>("SELECT * FROM OfflineReportTypeDetails WHERE EntityId = ?", entityId);
            return items.Cast<IOfflineReportTypeDetail>().ToList();
        }

        /// <summary>
        /// Any count above zero means a row exists for this entity and report type.
        /// </summary>
        public async Task<bool> HasReportTypeDetailsAsync(Guid entityId, string reportTypeId)
        {
            var count = await _databaseContextService.ExecuteScalarAsync<int>("SELECT Count(ReportId) FROM OfflineReportTypeDetails WHERE EntityId = ? AND ReportTypeId = ?", entityId, reportTypeId);
            return count > 0;
        }

        /// <summary>
        /// Title is stored as Name, and the list size as ReportsCount. For example, three reports
        /// give ReportsCount 3 and a JSON array of three objects. No existence check is made here,
        /// so the caller must choose between this and the update.
        /// </summary>
        public async Task InsertAsync(Guid entityId, ReportTypeDetailsResponseModel reportOfType, List<ReportResponseModel> reports)
        {
            var offline = new OfflineReportTypeDetails()
            {
                EntityId = entityId,
                ReportTypeId = reportOfType.ReportTypeId,
                Name = reportOfType.Title,
                Order = reportOfType.Order,
                Reports = JsonConvert.SerializeObject(reports),
                ReportMode = reportOfType.ReportMode,
                ReportsCount = reports.Count()
            };

            await _databaseContextService.InsertAsync(offline);
        }

        /// <summary>
        /// ExecuteScalarAsync runs the DELETE statement, and its result is not used.
        /// </summary>
        public async Task DeleteAsync(string reportTypeId, Guid entityId)
        {
            await _databaseContextService.ExecuteScalarAsync<int>("DELETE FROM OfflineReportTypeDetails WHERE ReportTypeId = ? and EntityId = ?", reportTypeId, entityId);
        }

        public async Task<IOfflineReportTypeDetail> GetReportofTypeAsync(string reportTypeId, Guid entityId)
        {
            var offline = await _databaseContextService.QueryAsync<OfflineReportTypeDetails>("SELECT * FROM OfflineReportTypeDetails WHERE ReportTypeId = ? AND EntityId = ?", reportTypeId, entityId);
            return offline.FirstOrDefault();
        }

        /// <summary>
        /// Reads the stored row for the type and entity, then parses its Reports JSON into a list.
        /// A row must already exist for the pair.
        /// </summary>
        public async Task<List<ReportResponseModel>?> GetReportsForReportTypeAsync(string reportTypeId, Guid entityId)
        {
            var reportType = await GetReportofTypeAsync(reportTypeId, entityId);

            return JsonConvert.DeserializeObject<List<ReportResponseModel>>(reportType.Reports);
        }

        /// <summary>
        /// Rewrites only the JSON and the count of an existing row, keeping Name, Order and
        /// ReportMode. When no row matches, nothing changes.
        /// </summary>
        public async Task UpdateReportTypeDetailsAsync(Guid entityId, string reportTypeId, List<ReportResponseModel> reports)
        {
            await _databaseContextService.ExecuteScalarAsync<int>("UPDATE OfflineReportTypeDetails SET Reports = ?, ReportsCount = ? WHERE ReportTypeId = ? AND EntityId = ?",
                JsonConvert.SerializeObject(reports), reports.Count, reportTypeId, entityId);
        }

        /// <summary>
        /// Removes cached reports for every entity, not just one.
        /// </summary>
        public async Task DeleteReportsAsync()
        {
            await _databaseContextService.ExecuteAsync("DELETE FROM OfflineReportTypeDetails");
        }

    }
}
