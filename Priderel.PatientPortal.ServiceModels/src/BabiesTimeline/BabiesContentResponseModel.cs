/*
 * Wraps a list of baby timeline entries; the list starts null.
 */
using System.Collections.Generic; 

namespace Priderel.PatientPortal.ServiceModels.BabiesTimeline
{
    public class BabiesContentResponseModel
    {
        public List<BabiesContentModel> ContentModels { get; set; }
    }
}
