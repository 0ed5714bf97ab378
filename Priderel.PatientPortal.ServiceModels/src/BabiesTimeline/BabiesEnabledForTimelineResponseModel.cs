/*
 * Lists the babies enabled for the timeline, starting with an empty list so an unfilled reply
 * holds no babies rather than null.
 */
using System.Collections.Generic; 

namespace Priderel.PatientPortal.ServiceModels.BabiesTimeline
{
    public class BabiesEnabledForTimelineResponseModel
    {
        public List<BabyModel> Babies { get; set; }

        public BabiesEnabledForTimelineResponseModel() {
            this.Babies = new List<BabyModel>();
        }
    }
}
