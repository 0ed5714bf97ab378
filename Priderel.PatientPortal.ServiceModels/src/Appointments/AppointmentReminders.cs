/*
 * Groups reminders in a list that starts null, since nothing creates it.
 */
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.Appointments
{
    public class AppointmentReminders
    {
        public List<AppointmentReminder> Reminders { get; set; }
    }

}
