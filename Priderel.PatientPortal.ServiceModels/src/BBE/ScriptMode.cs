/*
 * Selects a script operation. Values run from 0 to 15 without gaps, and All, at zero, is what an
 * unset mode reads as.
 */
namespace Priderel.PatientPortal.ServiceModels.BBE
{
    public enum ScriptMode
    {
        All = 0,
        Single = 1,
        List = 2,
        CareLocation = 3,
        Record = 4,
        Get = 5,
        Set = 6,
        Unset = 7,
        CareLocationLogoStandard = 8,
        CareLocationLogoBereavement = 9,
        CareLocationLogoUnit = 10,
        CarePlan = 11,
        Event = 12,
        Upcoming = 13,
        DateRange = 14,
        NoteSessionID = 15
    }
}
