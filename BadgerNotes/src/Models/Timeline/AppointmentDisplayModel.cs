using Priderel.PatientPortal.ServiceModels.Appointments;

namespace BadgerNotes.Models.Timeline;

/// <summary>
/// One row of the care plan's upcoming appointments; the last row draws no divider under it.
/// </summary>
public class AppointmentDisplayModel(AppointmentModel appointment, string caption, bool isLastItem)
{
    public AppointmentModel Appointment { get; } = appointment;

    public string Caption { get; } = caption;

    public bool IsLastItem { get; } = isLastItem;
}
