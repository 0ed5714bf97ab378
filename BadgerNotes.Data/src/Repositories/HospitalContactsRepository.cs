/*
 * Keeps an offline copy of hospital contacts per entity id in the OfflineHospitalContacts table.
 * The upsert reuses the read method to choose between an update and an insert. The read turns the
 * stored HospitalContactsJson back into a HospitalContacts object with Newtonsoft.Json.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Data.Services.Interfaces;
using Priderel.PatientPortal.ServiceModels.HospitalContacts;
using Newtonsoft.Json;

namespace BadgerNotes.Data.Repositories
{
    public class HospitalContactsRepository : IHospitalContactsRepository
    {
        private readonly IDatabaseContextService _databaseContextService;

        public HospitalContactsRepository(IDatabaseContextService databaseContextService)
        {
            _databaseContextService = databaseContextService;
        }

        public async Task UpsertHospitalContactsAsync(
            Guid entityId,
            HospitalContacts hospitalContacts)
        {
            var newHospitalContacts = new OfflineHospitalContacts
            {
                EntityId = entityId,
                HospitalContacts = hospitalContacts
            };
            
            // Any non-null result counts as an existing row, so a row whose stored JSON
            // deserializes to null takes the insert branch.
            if(await GetHospitalContactsAsync(entityId) is {})
            {
                await _databaseContextService.UpdateAsync(newHospitalContacts);
            }
            else
            {
                await _databaseContextService.InsertAsync(newHospitalContacts);
            }
        }

        public async Task DeleteAsync(Guid entityId)
        {
            // Removes every row for the entity id and discards the scalar result.
            await _databaseContextService.ExecuteScalarAsync<int>(
                "DELETE FROM OfflineHospitalContacts WHERE EntityId = ?", entityId);
        }

        public async Task<HospitalContacts> GetHospitalContactsAsync(Guid entityId)
        {
            // Takes the first row for the entity id; when there is no row the method returns null
            // without deserializing anything.
            var hospitalContacts = (await _databaseContextService
                .QueryAsync<OfflineHospitalContacts>("SELECT * FROM OfflineHospitalContacts where EntityId = ?", entityId)).FirstOrDefault();
            return hospitalContacts == null 
                ? null : JsonConvert.DeserializeObject<HospitalContacts>(hospitalContacts.HospitalContactsJson);
        }
    }
}
