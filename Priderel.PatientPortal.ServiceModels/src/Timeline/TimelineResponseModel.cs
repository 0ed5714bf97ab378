/*
 * Wraps a TimelineModel for a response; the parameterless constructor leaves it null.
 */
namespace Priderel.PatientPortal.ServiceModels.Timeline
{
    public class TimelineResponseModel
    {
        public TimelineModel TimelineModel { get; set; }

        public TimelineResponseModel()
        {
        }

        public TimelineResponseModel(TimelineModel timelineModel)
        {
            this.TimelineModel = timelineModel;
        }
    }
}
