/*
 * Holds the signed-in user and their roles in local tables, and clears the stored offline data on
 * request. The MobileUser table is treated as holding a single row: SetCurrentUser empties it
 * before inserting, and GetCurrentUser reads the first row back. UserRole rows are added one at a
 * time and removed singly, by entity and role, or all together. DeleteAllDataAsync empties the
 * user, role and offline content tables in a fixed sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Data.Services.Interfaces;

namespace BadgerNotes.Data.Repositories
{
    public class MobileUserRepository : IMobileUserRepository
    {
        private readonly IDatabaseContextService _databaseContextService;
        public MobileUserRepository(IDatabaseContextService databaseContextService)
        {
            _databaseContextService = databaseContextService;
        }

        public async Task SetCurrentUser(IMobileUser user)
        {
            // Clearing the table first keeps GetCurrentUser's first-row read pointing at this
            // user. A user whose runtime type is not MobileUser becomes null through the as cast.
            await _databaseContextService.DeleteAllAsync<MobileUser>().ConfigureAwait(false);
            await _databaseContextService.InsertAsync(user as MobileUser).ConfigureAwait(false);
        }

        public async Task<IMobileUser> GetCurrentUser()
        {
            var users = await _databaseContextService.Table<MobileUser>().ConfigureAwait(false);
            var user = users.FirstOrDefault();

            // A stored row with a null or empty Id is reported as no user, the same as an empty
            // table.
            return user == null || string.IsNullOrEmpty(user.Id) ? null : user;
        }
        
        public async Task<List<IUserRole>> GetAllUserRoles()
        {
            var userRoles = await _databaseContextService.Table<UserRole>();
            // A null table result becomes an empty list, so callers can enumerate the result
            // without a null check.
            return userRoles?.Cast<IUserRole>().ToList() ?? new List<IUserRole>();
        }

        public async Task InsertUserRole(int ordinal,Guid entityId, Guid? careLocationId, Guid roleId, string entityFullName,
            string roleName, Guid portalId, bool isBabyDiary, string entityDescriptor, bool isOpen, bool isHidden)
        {
            // The entityFullName argument is stored in EntityName. Each call adds one row and does
            // not check for an existing role on the same entity.
            var userRole = new UserRole
            {
                Ordinal = ordinal,
                EntityId = entityId,
                CareLocationId = careLocationId,
                RoleId = roleId,
                EntityName = entityFullName,
                RoleName = roleName,
                PortalId = portalId,
                IsBabyDiary = isBabyDiary,
                EntityDescriptor = entityDescriptor,
                IsOpen = isOpen,
                IsHidden = isHidden
            };
            
            await _databaseContextService.InsertAsync(userRole);
        }

        public async Task DeleteAllRoles()
        {
            await _databaseContextService.DeleteAllAsync<UserRole>();
        }

        public async Task DeleteUserRole(Guid entityId, Guid roleId)
        {
            // Only rows matching both the entity id and the role id are removed; other roles on
            // the same entity stay.
            await _databaseContextService.ExecuteScalarAsync<int>(
                "DELETE FROM UserRole WHERE EntityId = ? AND RoleId = ?",
                entityId, roleId);
        }

        public async Task UpdateCurrentUser(IMobileUser user)
        {
            // As in SetCurrentUser, the as cast gives null for an IMobileUser that is not a
            // MobileUser.
            await _databaseContextService.UpdateAsync(user as MobileUser);
        }

        public async Task DeleteAllDataAsync()
        {
            // Each delete is awaited before the next one starts, so if one throws, the exception
            // ends the method and the tables after it keep their rows. OfflineHospitalContacts,
            // cleared last, is the table HospitalContactsRepository writes. A new table of user
            // data is wiped here only if it gets its own delete line.
            await _databaseContextService.ExecuteScalarAsync<int>("DELETE FROM MobileUser").ConfigureAwait(false);
            await _databaseContextService.ExecuteScalarAsync<int>("DELETE FROM UserRole").ConfigureAwait(false);
            await _databaseContextService.ExecuteScalarAsync<int>("DELETE FROM OfflineFile").ConfigureAwait(false);
            await _databaseContextService.ExecuteScalarAsync<int>("DELETE FROM OfflineLibrary").ConfigureAwait(false);
            await _databaseContextService.ExecuteScalarAsync<int>("DELETE FROM OfflineTreeNode").ConfigureAwait(false);
            await _databaseContextService.ExecuteScalarAsync<int>("DELETE FROM OfflineKnibblet").ConfigureAwait(false);
            await _databaseContextService.ExecuteScalarAsync<int>("DELETE FROM OfflineDisplayIdPair").ConfigureAwait(false);
            await _databaseContextService.ExecuteScalarAsync<int>("DELETE FROM OfflineKnibbletGroup").ConfigureAwait(false);
            await _databaseContextService.ExecuteScalarAsync<int>("DELETE FROM OfflineReportTypeDetails").ConfigureAwait(false);
            await _databaseContextService.ExecuteScalarAsync<int>("DELETE FROM OfflineUserSupportTeam").ConfigureAwait(false);
            
            await _databaseContextService.ExecuteScalarAsync<int>("DELETE FROM Timeline").ConfigureAwait(false);
            await _databaseContextService.ExecuteScalarAsync<int>("DELETE FROM PregnancyPlannerOverview").ConfigureAwait(false);
            await _databaseContextService.ExecuteScalarAsync<int>("DELETE FROM EntryImage").ConfigureAwait(false);
            await _databaseContextService.ExecuteScalarAsync<int>("DELETE FROM EntryDiary").ConfigureAwait(false);
            await _databaseContextService.ExecuteScalarAsync<int>("DELETE FROM MotherRegistration").ConfigureAwait(false);
            await _databaseContextService.ExecuteScalarAsync<int>("DELETE FROM CareLocationPreferences").ConfigureAwait(false);
            await _databaseContextService.ExecuteScalarAsync<int>("DELETE FROM MotherPreferences").ConfigureAwait(false);
            await _databaseContextService.ExecuteScalarAsync<int>("DELETE FROM Baby").ConfigureAwait(false);
            await _databaseContextService.ExecuteScalarAsync<int>("DELETE FROM BabyOverview").ConfigureAwait(false);
            await _databaseContextService.ExecuteScalarAsync<int>("DELETE FROM Snapshot").ConfigureAwait(false);
            await _databaseContextService.ExecuteScalarAsync<int>("DELETE FROM SnapshotValue").ConfigureAwait(false);
            await _databaseContextService.ExecuteScalarAsync<int>("DELETE FROM Message").ConfigureAwait(false);
            await _databaseContextService.ExecuteScalarAsync<int>("DELETE FROM OfflineHospitalContacts").ConfigureAwait(false);

        }

        public async Task<IUserRole> GetUserRoleForEntityIdAsync(Guid entityId)
        {
            // No ORDER BY is given, so when an entity has several role rows the one returned is
            // whichever the query yields first. Returns null when none match.
            var userRoles = await _databaseContextService.QueryAsync<UserRole>("SELECT * FROM UserRole WHERE EntityId = ?", entityId).ConfigureAwait(false);
            return userRoles.FirstOrDefault();
        }
    }
}
