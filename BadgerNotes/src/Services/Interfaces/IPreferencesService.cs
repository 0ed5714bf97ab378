using Priderel.PatientPortal.ServiceModels.CareLocationLocalPreferences;
using Priderel.PatientPortal.ServiceModels.Preferences.MaternityNotes;

namespace BadgerNotes.Services.Interfaces;

public interface IPreferencesService
{
    Task<CareLocationLocalPreferencesModel?> GetOfflineCareLocationPreferencesAsync(Guid entityId);

    /// <summary>
    /// Returns the neonatal preferences for the current care record (to date, used by the CarePlan overview page)
    /// </summary>
    /// <param name="entityId">The care records root entity id</param>
    /// <param name="cancellationToken">A cancellation token</param>
    /// <param name="forceRefresh">Indicate if the stored preferences should be returned or a call made to the server to refresh</param>
    /// <returns>A PreferencesContainer object or null in the event of no preferences being found or an error</returns>
    Task<PreferencesContainer?> GetNeonatalPreferencesAsync(Guid entityId, CancellationToken cancellationToken, bool forceRefresh = false);

    /// <summary>
    /// Returns the maternity preferences for the current care record (to date, used by the CarePlan overview page)
    /// </summary>
    /// <param name="entityId">The care records root entity id</param>
    /// <param name="cancellationToken">A cancellation token</param>
    /// <param name="forceRefresh">Indicate if the stored preferences should be returned or a call made to the server to refresh</param>
    /// <returns>A PreferencesContainer object or null in the event of no preferences being found or an error</returns>
    Task<PreferencesContainer?> GetMaternityPreferencesAsync(Guid entityId, CancellationToken cancellationToken, bool forceRefresh = false);
}
