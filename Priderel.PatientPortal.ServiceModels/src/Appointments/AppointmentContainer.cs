/*
 * Wraps a list of appointments, created empty so callers can add to it at once.
 */
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.Appointments
{
    public class AppointmentContainer
    {
        public List<AppointmentModel> Appointments { get; set; }

        public AppointmentContainer()
        {
            Appointments = new List<AppointmentModel>();
        }
    }
}
