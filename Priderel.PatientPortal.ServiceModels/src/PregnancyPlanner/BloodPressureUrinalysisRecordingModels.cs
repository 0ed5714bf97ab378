/*
 * Wraps a blood pressure and urinalysis data item group view as a DIGViewerBase subclass that adds
 * an appointment time, plus a container that holds one such recording. One constructor builds an
 * instance that only reports a load failure. Another passes the entity, title, view model and
 * editability to the base class and stores the appointment time.
 */
using System;
using Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup;

namespace Priderel.PatientPortal.ServiceModels.PregnancyPlanner
{
    public class BloodPressureUrinalysisRecording : DIGViewerBase
    {
        public BloodPressureUrinalysisRecording()
        {
            
        }

        /// <summary>
        /// Builds an instance that only reports a failed load. It passes null as the base's first
        /// argument and never sets AppointmentDateTimeUTC, so that stays at default(DateTime),
        /// which is DateTime.MinValue.
        /// </summary>
        public BloodPressureUrinalysisRecording(bool encounteredLoadError, 
                                                string errorReason) : 
            base(null, 
                encounteredLoadError, 
                errorReason)
        {
            
        }

        /// <summary>
        /// Unlike the error constructor, this one sets AppointmentDateTimeUTC. It also passes null
        /// as the base's last argument.
        /// </summary>
        public BloodPressureUrinalysisRecording(Guid entityId,
                                                string title,
                                                DataItemGroupViewModel digViewModel,
                                                bool isEditable,
                                                DateTime appointmentDateTimeUTC) : base(entityId, 
                                                                                        title, 
                                                                                        digViewModel,
                                                                                        isEditable,
                                                                                        null)
        {
            AppointmentDateTimeUTC = appointmentDateTimeUTC;
        }

        public DateTime AppointmentDateTimeUTC { get; set; }
    }

    public class BloodPressureUrinalysisRecordingContainer
    {
        /// <summary>
        /// Protected, so outside code must supply a recording through the public constructor, while
        /// derived classes can still start empty.
        /// </summary>
        protected BloodPressureUrinalysisRecordingContainer()
        {

        }

        public BloodPressureUrinalysisRecordingContainer(BloodPressureUrinalysisRecording bloodPressureUrinalysisRecording)
        {
            BloodPressureUrinalysisRecording = bloodPressureUrinalysisRecording;
        }

        public BloodPressureUrinalysisRecording BloodPressureUrinalysisRecording { get; set; }
    }
}
