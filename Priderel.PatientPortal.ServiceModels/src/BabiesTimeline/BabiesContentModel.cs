/*
 * Flat display data for one baby timeline entry, with a separate key and display number and mostly
 * preformatted text. EntryImageUploadTime is nullable, so an entry may have no upload time, and
 * both flags default to false.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.BabiesTimeline
{
    public class BabiesContentModel
    {
        public int EntryNumberKey { get; set; }
        public int EntryNumberDisplay { get; set; }
        public DateTime? EntryImageUploadTime { get; set; }
        public string DayOfLifeText { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string BornOnText { get; set; }
        public string UnitLocationText { get; set; }
        public string SummaryTitle { get; set; }
        public string SummaryURLLinkText { get; set; }
        public string SummaryURL { get; set; }
        public string Summary { get; set; }
        public bool ShowBabyDiary { get; set; }
        public bool ShowBabyDiaryReports { get; set; }
    }
}
