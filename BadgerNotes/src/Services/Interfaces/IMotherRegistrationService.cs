using BadgerNotes.Data.Models.Interfaces;
using Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup;

namespace BadgerNotes.Services.Interfaces;

public interface IMotherRegistrationService
{
    /// <summary>
    /// Returns the MotherRegistration data held from the Booking Questionnaire
    /// </summary>
    /// <param name="entityId">The mother's entityId</param>
    /// <param name="forceRefresh">Force a refresh of the data from the server</param>
    /// <returns>IMotherRegistration interface or null if an error ocurred</returns>
    Task<IMotherRegistration?> GetMotherBookedDetailsAsync(Guid entityId, CancellationToken cancellationToken, bool forceRefresh = false);

    /// <summary>
    /// Returns the MotherRegistration data
    /// </summary>
    /// <param name="entityId">The mother's entityId</param>
    /// <returns>MotherRegistrationDetailsResponseModel or null if an error ocurred</returns>
    Task<MotherRegistrationDetailsResponseModel?> GetMotherRegistrationDetailsAsync(Guid entityId, CancellationToken cancellationToken);

    /// <summary>
    /// Upates the MotherRegistration data
    /// </summary>
    /// <param name="entityId">The mother's entityId</param>
    /// <param name="responseModel">The registration details to save</param>
    /// <returns>True if the update was successful, False - if not</returns>
    Task<bool> UpdateMotherRegistrationDetailsAsync(Guid entityId, MotherRegistrationDetailsResponseModel responseModel);
}
