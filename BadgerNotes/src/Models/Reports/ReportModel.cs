/*
 * Describes one report entry: a type id, a title, a sort order and an optional query Guid that may
 * be null.
 */
using System;

namespace BadgerNotes.Models.Reports
{
    public class ReportModel
    {
        /// <summary>
        /// The arguments put order before reportQueryId, which differs from the order of the
        /// property declarations.
        /// </summary>
        public ReportModel(string reportTypeId, string title, int order, Guid? reportQueryId)
        {
            ReportTypeId = reportTypeId;
            Title = title;
            Order = order;
            ReportQueryId = reportQueryId;
        }

        public string ReportTypeId { get; set; }
        public string Title { get; set; }
        public Guid? ReportQueryId { get; set; }
        public int Order { get; set; }
    }
}
