/*
 * Maternity subclass of BaseRecordDetails that adds no members. It makes creation public, since
 * the base class has only protected constructors.
 */
using System;

namespace Priderel.PatientPortal.ServiceModels.RecordDetails
{
    public class MaternityRecordDetails : BaseRecordDetails
    {
        /// <summary>
        /// Leaves every field at its default: an empty Guid, null names and DateTime.MinValue
        /// dates, with a null close date.
        /// </summary>
        public MaternityRecordDetails()
        {
            
        }

        /// <summary>
        /// Passes every argument straight to the base constructor in the same order and stores
        /// nothing extra.
        /// </summary>
        public MaternityRecordDetails(Guid entityId,
                                        string forename,
                                        string surname,
                                        DateTime dobUTC,
                                        DateTime recordDateOpenedUTC,
                                        DateTime? recordDateClosedUTC) : base(entityId, 
                                                                                forename, 
                                                                                surname, 
                                                                                dobUTC, 
                                                                                recordDateOpenedUTC, 
                                                                                recordDateClosedUTC)
        {

        }
    }
}
