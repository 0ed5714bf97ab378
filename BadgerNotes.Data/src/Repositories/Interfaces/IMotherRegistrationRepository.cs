using BadgerNotes.Data.Models.Interfaces;

namespace BadgerNotes.Data.Repositories.Interfaces
{
    /// <summary>
    /// Keeps whether a mother is booked, keyed by the pregnancy entity id.
    /// </summary>
    public interface IMotherRegistrationRepository
    {
        /// <summary>
        ///     Returns if the mother is booked or not
        /// </summary>
        /// <param name="pregnancyEntityId"></param>
        /// <returns></returns>
        Task<IMotherRegistration> GetMotherBookedDetailsAsync(Guid pregnancyEntityId);

        /// <summary>
        ///     Updates or Inserts Model
        /// </summary>
        /// <param name="isBooked"></param>
        /// <param name="entityId"></param>
        Task UpsertMotherBookedDetailsAsync(bool isBooked, Guid entityId);
    }
}
