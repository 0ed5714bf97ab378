/*
 * Birth outcome kinds, with LiveBirth at zero and therefore the default for an unset field.
 */
namespace Priderel.PatientPortal.ServiceModels.BBE
{
    public enum BirthOutcomeType
    {
        LiveBirth = 0,
        Indeterminate_Still_Birth = 1,
        Intrapartum_Still_Birth = 2,
        Antepartum_Still_Birth = 3,
        Non_Registrable_Birth = 4,
        Neonatal_Death = 5
    }
}
