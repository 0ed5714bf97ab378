/*
 * Declares asynchronous storage for the current mobile user and the user's roles, which can be
 * added, listed, looked up by entity, or removed.
 */
using BadgerNotes.Data.Models.Interfaces;
using Priderel.Shared.Mobile.Framework.Resources;

namespace BadgerNotes.Data.Repositories.Interfaces
{
    public interface IMobileUserRepository
    {
        Task SetCurrentUser(IMobileUser user);
        Task<IMobileUser> GetCurrentUser();
        Task<List<IUserRole>> GetAllUserRoles();
        Task InsertUserRole(int ordinal, Guid entityId, Guid? careLocationId, Guid roleId, string entityFullName, string roleName, Guid portalId, bool isBabyDiary, string entityDescriptor, bool isOpen, bool isHidden);
        Task DeleteAllRoles();
        /// <summary>
        /// Identifies a role by the same entityId and roleId pair that InsertUserRole accepts.
        /// </summary>
        Task DeleteUserRole(Guid entityId, Guid roleId);
        Task UpdateCurrentUser(IMobileUser user);

        Task DeleteAllDataAsync();
        Task<IUserRole> GetUserRoleForEntityIdAsync(Guid entityId);

    }
}
