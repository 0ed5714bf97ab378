/*
 * Fetches a unit's hospital contacts from the server, stores them locally and returns the stored
 * copy. The flag picks the neonatal or the maternity endpoint. A good response is upserted into
 * the repository, while a failed response or any exception is only logged. The return value always
 * comes from the repository, so callers still get the last saved contacts when offline or when the
 * call fails.
 */
#nullable disable
using System;
using System.Threading;
using System.Threading.Tasks;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Helpers;
using BadgerNotes.Models;
using BadgerNotes.Models.Http;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using Priderel.PatientPortal.ServiceModels.HospitalContacts;

namespace BadgerNotes.Services;

public class HospitalContactsService : IHospitalContactsService
{
    private readonly IHttpService _httpService;
    private readonly IHospitalContactsRepository _hospitalContactsRepository;
    private readonly ILogService _logService;

    public HospitalContactsService(IHttpService httpService, IHospitalContactsRepository hospitalContactsRepository, ILogService logService)
    {
        _httpService = httpService;
        _hospitalContactsRepository = hospitalContactsRepository;
        _logService = logService;
    }

    public async Task<HospitalContacts> GetHospitalContactsAsync(Guid entityId, bool isBabyDiary, CancellationToken cancellationToken)
    {
        try
        {
            var url = isBabyDiary
                ? $"api/HospitalContactsApi/GetNeonatalContacts/{entityId}"
                : $"api/HospitalContactsApi/GetMaternityContacts/{entityId}";
            
            // The request is a POST with an empty form body, and the entity id travels in the
            // path.
            Result<HospitalContacts> result = await _httpService.Post<HospitalContacts>(url, new Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);

            if (result.Success && result.Value != null)
            {
                await _hospitalContactsRepository.UpsertHospitalContactsAsync(entityId, result.Value).ConfigureAwait(false);
            }
            else
            {
                // A failed result carries no exception, so its message is wrapped in one to go
                // through the same logging call.
                await _logService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(), new Exception(result.Message)).ConfigureAwait(false);
            }
        }
        catch (Exception ex)
        {
            await _logService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(), ex).ConfigureAwait(false);
        }

        // This read runs after any upsert, so a successful fetch is what gets returned; after a
        // failure it returns whatever the repository already holds.
        return await _hospitalContactsRepository.GetHospitalContactsAsync(entityId).ConfigureAwait(false);
    }
}
