using Priderel.PatientPortal.ServiceModels.PregnancyPlanner;

namespace BadgerNotes.Services.Interfaces;

/// <summary>
/// Contract for pregnancy overview and diary data, keyed by the pregnant woman's EntityId plus the
/// pregnancy number, so one woman with several pregnancies gets separate overviews and diaries.
/// Online calls return null when no model is available, so callers must handle a missing overview
/// or diary rather than assume one exists. The offline overview takes no cancellation token, and
/// recommended reading ids are returned synchronously as a plain list.
/// </summary>
public interface IPregnancyPlannerService
{
  /// <summary>
  /// Gets a overview of a user's pregnancy and the various milestones for each week. This will include details about each woman and key statistics of certain weeks.
  /// </summary>
  /// <param name="entityId">The EntityId of the woman you wish to retrieve data for. This should be the EntityId where <see cref="Priderel.PatientPortal.ServiceModels.User.UserModel.IsPregnant"/> is true.</param>
  /// <param name="entryNumberKey">The pregnancy number you wish to retrieve data for. This is the value of <see cref="PregnancyEntity.ActiveNumber"/>. </param>
  /// <param name="cancellationToken">Cancellation token which will cancel the request.</param>
  Task<OverviewModel?> GetSingleOverviewAsync(Guid entityId, int entryNumberKey, CancellationToken cancellationToken);

  /// <summary>
  /// Gets a diary model for a user. This will include all the various diary entry questions and values a user has recorded or participants have recorded on this person's behalf.
  /// </summary>
  /// <param name="pregnancyEntityId">The EntityId of the woman you wish to retrieve data for. This should be the EntityId where <see cref="Priderel.PatientPortal.ServiceModels.User.UserModel.IsPregnant"/> is true.</param>
  /// <param name="entryNumberKey">The pregnancy number you wish to retrieve data for. This is the value of <see cref="PregnancyEntity.ActiveNumber"/>.</param>
  /// <param name="cancellationToken">Cancellation token which will cancel the request.</param>
  Task<DiaryEntryModel?> GetDiaryEntryModelAsync(Guid pregnancyEntityId, int entryNumberKey, CancellationToken cancellationToken);

  /// <summary>
  /// Gets a overview of a user's pregnancy and the various milestones for each week from offline storage. This will include details about each woman and key statistics of certain weeks.
  /// </summary>
  /// <param name="entityId">The EntityId of the woman you wish to retrieve data for. This should be the EntityId where <see cref="Priderel.PatientPortal.ServiceModels.User.UserModel.IsPregnant"/> is true.</param>
  /// <param name="entryNumberKey">The pregnancy number you wish to retrieve data for. This is the value of <see cref="PregnancyEntity.ActiveNumber"/>. </param>
  Task<OverviewModel?> GetOverviewModelOffline(Guid entityId, int entryNumberKey);

  /// <summary>
  /// Gets a list of Knibble Ids that are recommended by PrideRel Pregnancy Planner based on various factors
  /// </summary>
  /// <param name="entityId">The entity id of the user we're building for.</param>
  List<Guid> GetRecommendedReadingKnibbletIds(Guid entityId);

  /// <summary>
  /// Inserts or updates a diary entry offline, records assessment details against patient
  /// </summary>
  /// <param name="updatedDiaryEntry">The updated diary entry including assessment details.</param>
  /// <param name="cancellationToken">Cancellation token which will cancel the request.</param>
  Task<bool> UpsertDiaryEntryAsync(DiaryEntryModel updatedDiaryEntry, CancellationToken cancellationToken);
}
