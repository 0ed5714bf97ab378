/*
 * Wraps one PulseOximetryRecording, which the public constructor sets and the protected
 * constructor leaves null.
 */
namespace Priderel.PatientPortal.ServiceModels.HealthRecording
{
    public class PulseOximetryRecordingContainer
    {
        public PulseOximetryRecording Recording { get; set; }

        protected PulseOximetryRecordingContainer()
        {
        }

        public PulseOximetryRecordingContainer(PulseOximetryRecording hypertensiveBloodPressureRecording)
        {
            Recording = hypertensiveBloodPressureRecording;
        }
    }
}
