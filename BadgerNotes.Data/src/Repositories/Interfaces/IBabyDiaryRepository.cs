using System;
using System.Threading.Tasks;
using Priderel.PatientPortal.ServiceModels.Diary;

namespace BadgerNotes.Data.Repositories.Interfaces;

/// <summary>
/// IBabyDiaryRepository
/// </summary>
public interface IBabyDiaryRepository
{
    /// <summary>
    /// Upserts the Diary.
    /// </summary>
    /// <param name="babyEntityId">The baby entity identifier</param>
    /// <param name="diary">The diary.</param>
    /// <returns>Task</returns>
    Task UpsertOfflineDiaryAsync(Guid babyEntityId, Diary diary);

    /// <summary>
    /// Gets the offline Diary.
    /// </summary>
    /// <param name="babyEntityId">The baby entity identifier.</param>
    /// <param name="entryStartDateUtc">The entry start date (UTC).</param>
    /// <param name="entryEndDateUtc">The entry end date (UTC).</param>
    /// <returns>DiaryDay</returns>
    Task<DiaryDay> GetOfflineDiaryForDay(Guid babyEntityId, DateTime entryStartDateUtc, DateTime entryEndDateUtc);
}
