/*
 * Holds the fields shared by care records: the record's entity id, its care location id, optional
 * local open and close dates, and a name. MaternityCareRecordDetails extends it and
 * CareRecordDetailsList collects it.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.CareRecord
{
    public class BaseCareRecordDetails
    {
        public Guid RecordEntityId { get; set; }

        public Guid CareLocationEntityId { get; set; }

        public DateTime? DateOpenedLocal { get; set; }

        public DateTime? DateClosedLocal { get; set; }

        public string EntityName { get; set; }

        public BaseCareRecordDetails()
        {

        }

        /// <summary>
        /// The entityId and careLocationId arguments fill RecordEntityId and CareLocationEntityId,
        /// and either date may be null.
        /// </summary>
        public BaseCareRecordDetails(Guid entityId, Guid careLocationId, DateTime? dateOpenedLocal, DateTime? dateClosedLocal, string entityName)
        {
            RecordEntityId = entityId;
            CareLocationEntityId = careLocationId;
            DateOpenedLocal = dateOpenedLocal;
            DateClosedLocal = dateClosedLocal;
            EntityName = entityName;
        }
    }
}
