/*
 * Response wrapper for one AppointmentContainer, which starts null.
 */
namespace Priderel.PatientPortal.ServiceModels.Appointments
{
    public class AppointmentResponseModel
    {
        public AppointmentContainer Container { get; set; }
    }
}
