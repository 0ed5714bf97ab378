/*
 * One row of overview data for a baby in the local sqlite-net database, keyed by a string rather
 * than a Guid. It holds mostly preformatted text, two boolean flags, and a nullable
 * EntryImageUploadTime that stays null when no time is set.
 */
using BadgerNotes.Data.Models.Interfaces;
using SQLite;

namespace BadgerNotes.Data.Models.Dal
{
    public class BabyOverview : IBabyOverview
    {
        [PrimaryKey]
        public string BabyOverviewPrimaryKey { get; set; }
        /// <summary>
        /// PregnancyEntityId, LinkedEntityId and EntryNumberKey have the same names and types as
        /// three of the values TimelineRepository uses to find an EntryImage row.
        /// </summary>
        public Guid PregnancyEntityId { get; set; }
        public Guid LinkedEntityId { get; set; }
        public int EntryNumberKey { get; set; }
        public int EntryNumberDisplay { get; set; }
        public string DayOfLifeText { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string BornOnText { get; set; }
        public string UnitLocationText { get; set; }
        public string SummaryTitle { get; set; }
        public string SummaryUrlLinkText { get; set; }
        public string SummaryUrl { get; set; }
        public string Summary { get; set; }
        public bool ShowBabyDiary { get; set; }
        public bool ShowBabyDiaryReports { get; set; }
        public DateTime? EntryImageUploadTime { get; set; }
    }
}
