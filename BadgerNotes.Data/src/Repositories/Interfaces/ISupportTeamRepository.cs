using Priderel.PatientPortal.ServiceModels.ClinicalUserInformation;

namespace BadgerNotes.Data.Repositories.Interfaces
{
    /// <summary>
    /// Support team details cached per entity.
    /// </summary>
    public interface ISupportTeamRepository
    {
        /// <summary>
        /// Updates or Inserts Model
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="userSupportTeam"></param>
        /// <returns></returns>
        Task UpsertOfflineUserSupportTeamAsync(Guid entityId, UserSupportTeam userSupportTeam);
        
        /// <summary>
        ///  Deletes entries based on entityId - used to prevent duplicates
        /// </summary>
        /// <param name="entityId"></param>
        Task DeleteAsync(Guid entityId);

        /// <summary>
        ///     Gets UserSupportTeam From DB Based on EntityId
        /// </summary>
        /// <param name="entityId"></param>
        /// <returns></returns>
        Task<UserSupportTeam> GetUserSupportTeamAsync(Guid entityId);
    }
}
