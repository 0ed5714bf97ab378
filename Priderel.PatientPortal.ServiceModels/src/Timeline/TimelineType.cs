/*
 * Timeline kinds; PregPlanner, at zero, is the default when unset.
 */
namespace Priderel.PatientPortal.ServiceModels.Timeline
{
    public enum TimelineType
    {
        PregPlanner = 0,
        Baby = 1,
        Neonatal = 2
    }
}
