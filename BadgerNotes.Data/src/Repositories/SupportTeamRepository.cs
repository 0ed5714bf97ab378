/*
 * Keeps one UserSupportTeam per entity in the OfflineUserSupportTeam table and reads it back by
 * deserializing the row's UserSupportTeamJson. UpsertOfflineUserSupportTeamAsync calls
 * GetUserSupportTeamAsync to choose between update and insert, so every write is preceded by a
 * full read and deserialization of the stored team.
 */
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Data.Services.Interfaces;
using Priderel.PatientPortal.ServiceModels.ClinicalUserInformation;
using Newtonsoft.Json;

namespace BadgerNotes.Data.Repositories
{
    public class SupportTeamRepository : ISupportTeamRepository
    {
        private readonly IDatabaseContextService _databaseContextService;

        public SupportTeamRepository(IDatabaseContextService databaseContextService)
        {
            _databaseContextService = databaseContextService;
        }

        public async Task UpsertOfflineUserSupportTeamAsync(Guid entityId, UserSupportTeam userSupportTeam)
        {
            // The same row object is used for both the update and the insert branch.
            var givenUserSupportTeam = new OfflineUserSupportTeam()
            {
                EntityId = entityId,
                UserSupportTeam = userSupportTeam
            };
            var userSupportTeamExists = await GetUserSupportTeamAsync(entityId);
            // A non-null result means a row exists for entityId and is overwritten; otherwise a
            // new row is added.
            if (userSupportTeamExists != null)
            {
                await _databaseContextService.UpdateAsync(givenUserSupportTeam);
            }
            else
            {
                await _databaseContextService.InsertAsync(givenUserSupportTeam);
            }
        }

        public async Task DeleteAsync(Guid entityId)
        {
            // Removes every row with this EntityId, and does nothing when there is none.
            await _databaseContextService.ExecuteScalarAsync<int>("DELETE FROM OfflineUserSupportTeam WHERE EntityId = ?", entityId);
        }

        public async Task<UserSupportTeam> GetUserSupportTeamAsync(Guid entityId)
        {
            // The ?. guards against a null query result, and FirstOrDefault gives null when no row
            // matches; in either case the method returns null without deserializing.
            var offlineUserSupportTeam = (await _databaseContextService.QueryAsync<OfflineUserSupportTeam>("SELECT * FROM OfflineUserSupportTeam where EntityId = ?", entityId))?.FirstOrDefault();
            if (offlineUserSupportTeam == null)
            {
                return null;
            }

            // Only the stored JSON is turned into the result, and the row's EntityId is not
            // returned.
            return JsonConvert.DeserializeObject<UserSupportTeam>(offlineUserSupportTeam.UserSupportTeamJson);
        }

        private IOfflineUserSupportTeam OnlineSupportTeamToOfflineSupportTeam(Guid entityId, UserSupportTeam online)
        {
            return new OfflineUserSupportTeam()
            {
                EntityId = entityId,
                UserSupportTeam = online
            };
        }
    }
}
