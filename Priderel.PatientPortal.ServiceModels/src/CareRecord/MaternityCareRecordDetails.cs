/*
 * Adds an expected delivery date, an actual delivery date and the babies to the base care record,
 * and passes the shared fields on to the base constructor.
 */
namespace Priderel.PatientPortal.ServiceModels.CareRecord
{
    using System;

    public class MaternityCareRecordDetails : BaseCareRecordDetails
    {
        public MaternityCareRecordDetails()
        {
        }

        public MaternityCareRecordDetails(
            Guid entityId,
            Guid careLocationId,
            DateTime? dateOpenedLocal,
            DateTime? dateClosedLocal,
            DateTime? eddLocal,
            DateTime? dateOfDeliveryLocal,
            string entityName) : base(entityId, careLocationId, dateOpenedLocal, dateClosedLocal, entityName)
        {
            // Only this constructor creates the Babies list; after the parameterless constructor,
            // Babies stays null until it is set.
            Babies = new Babies();
            EDDLocal = eddLocal;
            DateOfDeliveryLocal = dateOfDeliveryLocal;
        }

        public DateTime? EDDLocal { get; set; }

        public DateTime? DateOfDeliveryLocal { get; set; }
        
        public Babies Babies { get; set; }
    }
}
