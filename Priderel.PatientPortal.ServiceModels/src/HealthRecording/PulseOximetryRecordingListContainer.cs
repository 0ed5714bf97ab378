/*
 * Groups pulse oximetry recordings with a title, a message to the woman, and a flag allowing new
 * recordings that the constructor leaves false.
 */
using System.Collections.Generic;
using System.Linq;

namespace Priderel.PatientPortal.ServiceModels.HealthRecording
{
    public class PulseOximetryRecordingListContainer
    {
        private List<PulseOximetryRecording> _recordings;

        public string Title { get; set; }

        public bool AllowNewRecordings { get; set; }

        public string UnitMessageToWoman { get; set; }

        public List<PulseOximetryRecording> Recordings
        {
            get
            {
                // Each read sorts a new list newest first, so edits to the returned list are lost.
                // Recordings with no NoteDateTimeUtc sort last, and a null store returns null.
                return _recordings?.OrderByDescending(x => x.NoteDateTimeUtc).ToList();
            }
            set
            {
                _recordings = value;
            }
        }

        protected PulseOximetryRecordingListContainer()
        {
        }

        public PulseOximetryRecordingListContainer(string title, string unitMessageToWoman,
            List<PulseOximetryRecording> recordings)
        {
            Title = title;
            UnitMessageToWoman = unitMessageToWoman;
            Recordings = recordings;
        }
    }
}
