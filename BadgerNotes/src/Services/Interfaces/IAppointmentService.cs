/*
 * Reads appointments for an entity, either the upcoming list or one by id. Both results are
 * nullable, so null must be handled.
 */
using Priderel.PatientPortal.ServiceModels.Appointments;

namespace BadgerNotes.Services.Interfaces;

public interface IAppointmentService
{
    Task<AppointmentResponseModel?> GetUpcomingAppointmentsAsync(Guid entityId, CancellationToken cancellationToken);

    Task<AppointmentResponseModel?> GetAppointmentAsync(Guid entityId, Guid appointmentId, CancellationToken cancellationToken);
}
