/*
 * Where an image belongs; BabyDiary, at zero, is the default when unset.
 */
namespace Priderel.PatientPortal.ServiceModels.Image
{
    public enum ImageContext
    {
        BabyDiary = 0,
        MaternityNotes = 1,
        Knibblet = 2,
        UnitLogo = 3,
        MidwifeProfile = 4
    }
}
