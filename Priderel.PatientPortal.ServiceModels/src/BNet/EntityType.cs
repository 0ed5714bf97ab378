/*
 * Entity kinds numbered from one, so zero matches neither named value.
 */
namespace Priderel.PatientPortal.ServiceModels.BNet
{
    public enum EntityType
    {
        CareLocation = 1,
        Mother = 2
    }
}
