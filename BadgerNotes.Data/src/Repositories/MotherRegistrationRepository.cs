using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Data.Services.Interfaces;

namespace BadgerNotes.Data.Repositories
{
    /// <summary>
    /// Stores one registration row per pregnancy entity. DigIsReadOnly is set from the booked flag.
    /// </summary>
    public class MotherRegistrationRepository : IMotherRegistrationRepository
    {
        private readonly IDatabaseContextService _databaseContextService;

        // The care plan and the conversations tab load the booked details together: one upsert at
        // a time, so two never both find no row and insert it.
        private static readonly SemaphoreSlim Upserting = new(1, 1);

        public MotherRegistrationRepository(IDatabaseContextService databaseContextService)
        {
            _databaseContextService = databaseContextService;
        }

        public async Task<IMotherRegistration> GetMotherBookedDetailsAsync(Guid pregnancyEntityId)
        {
            // The string is interpolated but has no holes, and the id is still passed as a bound
            // parameter. Returns null when nothing is stored.
            return ( await _databaseContextService.QueryAsync<MotherRegistration>(
                                                                          $"SELECT * FROM MotherRegistration WHERE PregnancyEntityId =?",
                                                                          pregnancyEntityId))
                                     .FirstOrDefault();
        }

        public async Task UpsertMotherBookedDetailsAsync(bool isBooked, Guid entityId)
        {
            var motherRegistration = new MotherRegistration
            {
                DigIsReadOnly = isBooked,
                PregnancyEntityId = entityId
            };
            
            // Runs a synchronous count on the calling thread before the async write; the check and
            // the write hold the upsert lock together.
            await Upserting.WaitAsync().ConfigureAwait(false);
            try
            {
                if(HasMotherRegistration(motherRegistration.PregnancyEntityId))
                {
                    await _databaseContextService.UpdateAsync(motherRegistration);
                }
                else
                {
                    await _databaseContextService.InsertAsync(motherRegistration);
                }
            }
            finally
            {
                Upserting.Release();
            }
        }

        /// <summary>
        /// Counts rows for the entity. Any count above zero means a registration already exists.
        /// </summary>
        private bool HasMotherRegistration(Guid entityId)
        {
            var count = _databaseContextService.ExecuteScalar<int>(
                "SELECT COUNT(PregnancyEntityId) FROM MotherRegistration WHERE PregnancyEntityId =?",
                entityId);
            return count > 0;
        }

    }
}
