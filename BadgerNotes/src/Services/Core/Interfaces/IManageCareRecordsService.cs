/*
 * Sets one entity's care records hidden or shown, as given by intendedIsHiddenValue, and returns
 * the outcome.
 */
using Priderel.PatientPortal.ServiceModels.CareRecord.ManageCareRecords;

namespace BadgerNotes.Services.Core.Interfaces;

public interface IManageCareRecordsService
{
    Task<ManageCareRecordsResult> UpdateCareRecordsVisibilityAsync(Guid entityId, bool intendedIsHiddenValue, CancellationToken cancellationToken);
}
