/*
 * Lowercase timeline event kinds numbered 0 to 25 without gaps, sorted into groups by the section
 * comments. The value unknown, at zero, is the default when nothing is set. New members need
 * numbers above 25 to keep the existing values unchanged.
 */
namespace Priderel.PatientPortal.ServiceModels.Timeline
{
    public enum TimelineEventType
    {
        unknown = 0,

        //appointments, because they call them entities
        antenatalassessmentclinic = 1,
        antenatalassessmenthome = 2,
        bloodtests = 3,
        ultrasound = 4,
        unitassessment = 5,
        appointment = 6,
        postnatalassessmentclinic = 7,
        postnatalassessmenthome = 8,
        screening = 9,
        immunisation = 10,
        hearingtest = 11,
        babycheck = 12,
        feedingassessment = 13,
        other = 14,

        // other
        recommendedreading = 15,

        /// <summary>
        /// Falls between the reading and diabetes groups and sits under neither marked section.
        /// </summary>
        endocrine = 16,

        // diabetes appointments 
        antenatalparenteducation = 17,
        antenatalrelaxationsessions = 18,
        postnatalparenteducation = 19,
        postnatalrelaxationsessions = 20,

        // diabetes home tests
        homebphypertensive = 21,
        homepulseoximetry = 22,
        antidinjection = 23,
        diabetestests = 24,
        diabetesreview = 25
    }
}
