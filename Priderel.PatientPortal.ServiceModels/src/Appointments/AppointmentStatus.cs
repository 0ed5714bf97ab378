/*
 * Set from status text by AppointmentBaseModel; Unknown, at zero, is the default.
 */
namespace Priderel.PatientPortal.ServiceModels.Appointments
{
    public enum AppointmentStatus
    {
        Unknown = 0,
        Booked = 1,
        Cancelled = 2
    }
}
