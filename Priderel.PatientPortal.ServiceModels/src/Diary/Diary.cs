/*
 * A data contract for a diary: its paging details, its days, an entity id, three header texts and
 * an optional main image id.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Priderel.PatientPortal.ServiceModels.Diary
{
    [DataContract]
    public class Diary
    {
        [DataMember]
        public PagingInfo PagingInfo { get; set; }

        [DataMember]
        public List<DiaryDay> DiaryDays { get; set; }

        [DataMember]
        public Guid EntityId { get; set; }

        [DataMember]
        public string Header { get; set; }

        [DataMember]
        public string SubHeader1 { get; set; }

        [DataMember]
        public string SubHeader2 { get; set; }

        [DataMember]
        public Guid? MainImageId { get; set; }

        /// <summary>
        /// Starts with an empty day list and a new PagingInfo, so both are non-null right after
        /// construction.
        /// </summary>
        public Diary()
        {
            DiaryDays = new List<DiaryDay>();
            PagingInfo = new PagingInfo();
        }
    }
}
