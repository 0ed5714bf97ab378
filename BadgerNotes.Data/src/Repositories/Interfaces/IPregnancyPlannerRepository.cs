using BadgerNotes.Data.Models.Interfaces;
using Priderel.PatientPortal.ServiceModels.PregnancyPlanner;

namespace BadgerNotes.Data.Repositories.Interfaces
{
    /// <summary>
    /// Offline copies of planner overviews and diary entries, keyed by entity id and entry number.
    /// </summary>
    public interface IPregnancyPlannerRepository
    {
        /// <summary>
        ///     Creates Or Updates Overview PlatformModel
        /// </summary>
        /// <param name="entryNumberKey"></param>
        /// <param name="entityId"></param>
        /// <param name="overviewModel"></param>
        Task UpsertOverviewModelAsync(int entryNumberKey, Guid entityId, OverviewModel overviewModel);

        /// <summary>
        ///     Creates Or Updates DiaryEntry For Mother
        /// </summary>
        /// <param name="pregnancyEntityId"></param>
        /// <param name="entryNumberKey"></param>
        /// <param name="content"></param>
        Task UpsertDiaryEntryAsync(Guid pregnancyEntityId, int entryNumberKey, string content);

        /// <summary>
        ///     Checks If Overview is stored in local db
        /// </summary>
        /// <param name="entryNumberKey"></param>
        /// <param name="entityId"></param>
        /// <returns>
        /// <paramref name="Boolean"></paramref>
        /// </returns>
        Task<bool> HasOverviewModelAsync(int entryNumberKey, Guid entityId);

        /// <summary>
        ///     Gets Overview Platform Model Based on PregnancyEntityId and EntryNumberKey respectively
        /// </summary>
        /// <param name="entryNumberKey"></param>
        /// <param name="entityId"></param>
        /// <returns>
        /// <paramref name=" Entry Number Key,Entity Id , Header,,Meta,IsFetus,Html "></paramref>
        /// </returns>
        Task<IPregnancyPlannerOverview?> GetOverviewModelAsync(int entryNumberKey, Guid entityId);

        /// <summary>
        ///     Gets Diary Entry for Mother offline
        /// </summary>
        /// <param name="pregnancyEntityId"></param>
        /// <param name="entryNumberKey"></param>
        /// <returns>
        /// <paramref name="PregnancyEntryModel"></paramref>
        /// </returns>
        Task<DiaryEntryModel?> GetOfflineDiaryEntryAsync(Guid pregnancyEntityId, int entryNumberKey);

        /// <summary>
        /// Synchronous, unlike the other members, and returns every stored overview for the entity.
        /// </summary>
        List<IPregnancyPlannerOverview>? GetOverviewModelJSON(Guid entityId);
    }
}
