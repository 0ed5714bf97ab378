/*
 * Summarizes one report type with its title and how many reports exist for it, all as given to the
 * constructor.
 */
namespace BadgerNotes.Models.Reports
{
    public class ReportOfTypeModel
    {
        public ReportOfTypeModel(string reportTypeId, string title, int reportCount)
        {
            ReportTypeId = reportTypeId;
            Title = title;
            ReportCount = reportCount;
        }

        public string ReportTypeId { get; set; }
        public string Title { get; set; }
        public int ReportCount { get; set; }
    }
}
