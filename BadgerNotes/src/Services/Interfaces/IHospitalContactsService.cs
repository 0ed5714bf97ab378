/*
 * Gets an entity's hospital contacts, with isBabyDiary choosing the baby diary case; the result
 * may be null.
 */
using Priderel.PatientPortal.ServiceModels.HospitalContacts;

namespace BadgerNotes.Services.Interfaces;

public interface IHospitalContactsService
{
    Task<HospitalContacts?> GetHospitalContactsAsync(Guid entityId, bool isBabyDiary, CancellationToken cancellationToken);
}
