/*
 * Declares reads and saves for three kinds of health recording: blood pressure with urinalysis,
 * hypertensive blood pressure, and pulse oximetry. Single recordings are looked up by entity plus
 * a date-time string in URL-safe form, so the key travels as text rather than as a DateTime. The
 * blood pressure and urinalysis save returns a bool, while the other two saves return
 * GenericSaveResponse.
 */
using Priderel.PatientPortal.ServiceModels.Core;
using Priderel.PatientPortal.ServiceModels.HealthRecording;
using Priderel.PatientPortal.ServiceModels.PregnancyPlanner;

namespace BadgerNotes.Services.Interfaces;

public interface IHealthRecordingService
{
    /// <summary>
    /// Here the key is the appointment date-time in UTC, and the entity parameter is named as the
    /// pregnancy.
    /// </summary>
    Task<BloodPressureUrinalysisRecording?> GetBloodPressureUrinalysisRecordingAsync(Guid pregnancyEntityId, string appointmentDatetimeUtcUrlSafe, CancellationToken cancellationToken);

    Task<bool> SetBloodPressureUrinalysisRecordingAsync(Guid entityId, BloodPressureUrinalysisRecording model, CancellationToken cancellationToken);

    Task<HypertensiveBloodPressureRecordingListContainer?> GetHypertensiveRecordingListAsync(Guid entityId, CancellationToken cancellationToken);

    Task<HypertensiveBloodPressureRecording?> GetHypertensiveRecordingAsync(Guid entityId, string noteDateTimeUtcUrlSafe, CancellationToken cancellationToken);

    Task<GenericSaveResponse> SetHypertensiveRecordingAsync(Guid entityId, HypertensiveBloodPressureRecording model, CancellationToken cancellationToken);

    Task<PulseOximetryRecordingListContainer?> GetPulseOximetryRecordingListAsync(Guid entityId, CancellationToken cancellationToken);

    Task<PulseOximetryRecording?> GetPulseOximetryRecordingAsync(Guid entityId, string noteDateTimeUtcUrlSafe, CancellationToken cancellationToken);

    Task<GenericSaveResponse> SetPulseOximetryRecordingAsync(Guid entityId, PulseOximetryRecording model, CancellationToken cancellationToken);
}
