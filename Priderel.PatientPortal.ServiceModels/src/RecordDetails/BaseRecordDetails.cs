/*
 * Base for patient record details: identity, name, date of birth, and when the record was opened
 * and possibly closed. Both constructors are protected, so only subclasses create instances.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.RecordDetails
{
    public class BaseRecordDetails
    {
        protected BaseRecordDetails()
        {
        }

        protected BaseRecordDetails(Guid entityId,
                                string forename,
                                string surname,
                                DateTime dobUTC,
                                DateTime recordDateOpenedUTC,
                                DateTime? recordDateClosedUTC)
        {
            EntityId = entityId;
            Forename = forename;
            Surname = surname;
            DOBUTC = dobUTC;
            RecordDateOpenedUTC = recordDateOpenedUTC;
            RecordDateClosedUTC = recordDateClosedUTC;
        }

        public Guid EntityId { get; set; }
        public string Forename { get; set; }
        public string Surname { get; set; }
        public DateTime DOBUTC { get; set; }
        public DateTime RecordDateOpenedUTC { get; set; }
        /// <summary>
        /// Nullable, unlike the opened date, so a record can exist with no close date.
        /// </summary>
        public DateTime? RecordDateClosedUTC { get; set; }
    }
}
