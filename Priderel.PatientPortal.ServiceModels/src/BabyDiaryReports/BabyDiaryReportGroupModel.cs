/*
 * A named group of baby diary reports; DataContract means only the DataMember-marked members take
 * part in data contract serialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Priderel.PatientPortal.ServiceModels.BabyDiaryReports
{
    [DataContract]
    public class BabyDiaryReportGroupModel
    {
        [DataMember]
        public Guid GroupId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public List<BabyDiaryReportModel> Reports { get; set; }
    }
}
