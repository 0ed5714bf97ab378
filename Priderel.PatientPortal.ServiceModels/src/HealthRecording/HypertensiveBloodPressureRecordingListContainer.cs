/*
 * Groups blood pressure recordings under a title, with a message to the woman and a flag for
 * adding new recordings that the constructor leaves false.
 */
using System.Collections.Generic;
using System.Linq;

namespace Priderel.PatientPortal.ServiceModels.HealthRecording
{
    public class HypertensiveBloodPressureRecordingListContainer
    {
        private List<HypertensiveBloodPressureRecording> _recordings;

        public string Title { get; set; }

        public string UnitMessageToWoman { get; set; }

        public bool AllowNewRecordings { get; set; }

        /// <summary>
        /// Each read returns a new list sorted newest first by NoteDateTimeUtc, so adding to or
        /// removing from that list does not change the stored one. A null store returns null.
        /// </summary>
        public List<HypertensiveBloodPressureRecording> Recordings
        {
            get
            {
                return _recordings?.OrderByDescending(x => x.NoteDateTimeUtc).ToList();
            }
            set
            {
                _recordings = value;
            }
        }

        protected HypertensiveBloodPressureRecordingListContainer()
        {
        }

        public HypertensiveBloodPressureRecordingListContainer(string title, string unitMessageToWoman, List<HypertensiveBloodPressureRecording> recordings)
        {
            Title = title;
            UnitMessageToWoman = unitMessageToWoman;
            Recordings = recordings;
        }
    }
}
