/*
 * Carries one flag saying whether a record has been booked. The parameterless constructor leaves
 * it false.
 */
namespace Priderel.PatientPortal.ServiceModels.RecordDetails
{
    public class BookedDetails
    {
        public BookedDetails()
        {
            
        }

        public BookedDetails(bool recordHasBeenBooked)
        {
            RecordHasBeenBooked = recordHasBeenBooked;
        }

        public bool RecordHasBeenBooked { get; set; }
    }
}
