using Priderel.PatientPortal.ServiceModels.CareLocationLocalPreferences;
using Priderel.PatientPortal.ServiceModels.Preferences.MaternityNotes;

namespace BadgerNotes.Data.Repositories.Interfaces
{
    /// <summary>
    /// Preferences cached per pregnancy entity so they can be read offline.
    /// </summary>
    public interface IPreferencesRepository
    {
        /// <summary>
        ///     Creates Or Updates Care location preferences for Careloation specified in CareLocationLocalPreferencesModel
        /// </summary>
        /// <param name="careLocation"></param>
        /// <param name="pregnancyEntityId"></param>
        /// <returns></returns>
        Task UpsertCareLocationPreferencesAsync(CareLocationLocalPreferencesModel careLocation, Guid pregnancyEntityId);
        /// <summary>
        ///     Creates Or Updates Mother Preferences for mother specified via pregnancyEntityId
        /// </summary>
        /// <param name="motherModel"></param>
        /// <param name="pregnancyEntityId"></param>
        /// <returns></returns>
        Task UpsertMotherPreferencesAsync(MotherPreferencesModel motherModel, Guid pregnancyEntityId);
        /// <summary>
        ///     Get Care Location Preferences
        /// </summary>
        /// <param name="pregnancyEntityId"></param>
        /// <returns></returns>
        Task<CareLocationLocalPreferencesModel> GetCareLocationPreferencesAsync(Guid pregnancyEntityId);
        /// <summary>
        ///     Gets Offline Preferences
        /// </summary>
        /// <param name="pregnancyEntityId"></param>
        /// <returns>
        ///     <paramref name="PreferencesContainer" />
        /// </returns>
        Task<PreferencesContainer?> GetOfflinePreferencesAsync(Guid pregnancyEntityId);
    }
}
