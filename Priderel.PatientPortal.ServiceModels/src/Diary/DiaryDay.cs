using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Priderel.PatientPortal.ServiceModels.Diary
{
    /// <summary>
    /// One day of a baby's diary and the entries written on it.
    /// </summary>
    [DataContract]
    public class DiaryDay
    {
        [DataMember]
        public DateTime Day { get; set; }

        [DataMember]
        public List<DiaryEntry> Entries { get; set; } = new List<DiaryEntry>();
    }
}
