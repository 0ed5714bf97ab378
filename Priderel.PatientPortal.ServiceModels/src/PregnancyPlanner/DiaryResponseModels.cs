/*
 * Response shapes for the pregnancy planner diary and overview. DiaryEntryModelMetadata holds an
 * entry's id, entry number and last update time, and DiaryEntryModel adds the entry text. Both
 * diary response wrappers carry one such entry. OverviewResponseModel gathers a list of
 * OverviewModel periods, each with titles, a summary link, births and leaflet ids.
 */
using System;
using System.Collections.Generic;
using Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup;

namespace Priderel.PatientPortal.ServiceModels.PregnancyPlanner
{
    public class DiaryEntryModelMetadata
    {
        /// <summary>
        /// Protected, so only subclasses such as DiaryEntryModel can create metadata without
        /// values.
        /// </summary>
        protected DiaryEntryModelMetadata()
        {
            
        }

        public DiaryEntryModelMetadata(Guid entityId, int entryNumberKey, DateTime? lastUpdatedUTC)
        {
            EntityId = entityId;
            EntryNumberKey = entryNumberKey;
            LastUpdatedOnUTC = lastUpdatedUTC;
        }

        public Guid EntityId { get; set; }
        public int EntryNumberKey { get; set; }
        public DateTime? LastUpdatedOnUTC { get; set; }
    }

    public class DiaryEntryModel : DiaryEntryModelMetadata
    {
        public DiaryEntryModel()
        {
            
        }

        public DiaryEntryModel(Guid entityId, int entryNumberKey, string diaryEntry, DateTime? lastUpdatedUTC) : base(entityId, entryNumberKey, lastUpdatedUTC)
        {
            // Turns null into an empty string, so both null and "" become "". The parameterless
            // constructor does not do this and leaves DiaryEntry null.
            DiaryEntry = string.IsNullOrEmpty(diaryEntry) ? string.Empty : diaryEntry;
        }

        public string DiaryEntry { get; set; }
    }

    public class PregnancyPlannerDiaryResponseModel
    {
        public DiaryEntryModel DiaryEntryModel { get; set; }
    }

    public class OverviewModel
    {
        public DateTime StartDateUtc { get; set; }

        public DateTime EndDateUtc { get; set; }

        public int EntryNumberKey { get; set; }

        public string Title { get; set; }

        public string SubTitleOne { get; set; }

        public string SubTitleTwo { get; set; }

        public string SummaryTitle { get; set; }

        public string Summary { get; set; }

        public string SummaryURLLinkText { get; set; }

        public string SummaryURL { get; set; }

        /// <summary>
        /// Not initialised here, so it is null unless whoever builds the model assigns it.
        /// RecommendedLeaflets behaves the same way.
        /// </summary>
        public List<BirthModel> ListOfBirths { get; set; }

        public DateTime? EntryImageUploadTime { get; set; }

        public bool ShowEventsTab { get; set; }

        public List<Guid> RecommendedLeaflets { get; set; }
    }

    public class OverviewResponseModel

    {
        public List<OverviewModel> OverviewModels { get; set; }

        public OverviewResponseModel()
        {
            // Starts with an empty list so callers can Add without a null check. Assigning through
            // the setter can still make it null.
            OverviewModels = new List<OverviewModel>();
        }
    }

    public class TimelineDiaryEntryResponseModel
    {
        public DiaryEntryModel DiaryEntryModel { get; set; }
    }
}
