/*
 * Wraps one hypertensive blood pressure recording; the public constructor stores the given
 * reference as is, while the protected parameterless one leaves it null.
 */
namespace Priderel.PatientPortal.ServiceModels.HealthRecording
{
	public class HypertensiveBloodPressureRecordingContainer
	{
		public HypertensiveBloodPressureRecording HypertensiveBloodPressureRecording { get; set; }

		protected HypertensiveBloodPressureRecordingContainer()
		{
		}

		public HypertensiveBloodPressureRecordingContainer(
			HypertensiveBloodPressureRecording hypertensiveBloodPressureRecording
		)
		{
			HypertensiveBloodPressureRecording = hypertensiveBloodPressureRecording;
		}
	}
}
