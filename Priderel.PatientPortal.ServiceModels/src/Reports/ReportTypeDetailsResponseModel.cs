/*
 * Groups one report type's id, mode, title and display order with the summaries of its reports.
 */
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.Reports
{
    public class ReportTypeDetailsResponseModel
    {
        protected ReportTypeDetailsResponseModel()
        {
            
        }

        public ReportTypeDetailsResponseModel(string reportTypeId, ReportMode reportMode, string title, int order, List<ReportSummaryResponseModel> reportSummaries)
        {
            ReportTypeId = reportTypeId;
            ReportMode = reportMode;
            Title = title;
            Order = order;
            // Keeps the caller's list reference without copying it, so later changes to that list
            // show here. A null argument stays null.
            ReportSummaries = reportSummaries;
        }

        public string ReportTypeId { get; set; }
        public ReportMode ReportMode { get; set; }
        public string Title { get; set; }
        public int Order { get; set; }
        public List<ReportSummaryResponseModel> ReportSummaries { get; set; }
    }
}
