/*
 * Both calls share one path: offline check, a post with an empty form body and ids only in the
 * route, then the value or null.
 */
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using Microsoft.Maui.Networking;
using Priderel.PatientPortal.ServiceModels.Appointments;

namespace BadgerNotes.Services;

/// <summary>
/// Reads appointments from the server; nothing is kept offline, so offline or on a failed call the
/// answer is null. Routes: api/AppointmentApi/GetUpcomingAppointments/{entityId} and
/// api/AppointmentApi/GetAppointment/{entityId}/{appointmentId}.
/// </summary>
public class AppointmentService(IHttpService httpService, IConnectivity connectivity) : IAppointmentService
{
    public Task<AppointmentResponseModel?> GetUpcomingAppointmentsAsync(Guid entityId, CancellationToken cancellationToken)
        => PostAsync($"api/AppointmentApi/GetUpcomingAppointments/{entityId}", cancellationToken);

    public Task<AppointmentResponseModel?> GetAppointmentAsync(Guid entityId, Guid appointmentId, CancellationToken cancellationToken)
        => PostAsync($"api/AppointmentApi/GetAppointment/{entityId}/{appointmentId}", cancellationToken);

    private async Task<AppointmentResponseModel?> PostAsync(string path, CancellationToken cancellationToken)
    {
        // Only full internet access counts; constrained or local-only access is treated as
        // offline.
        if (connectivity.NetworkAccess != NetworkAccess.Internet)
            return null;

        var response = await httpService.Post<AppointmentResponseModel>(path, new Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);
        // A successful response may still carry a null Value, which is passed on as it is.
        return response.Success ? response.Value : null;
    }
}
