/*
 * Numbered from one, so the default zero is not None.
 */
namespace Priderel.PatientPortal.ServiceModels.GenericContent
{
    public enum Style
    {
        None = 1,
        Important = 2
    }
}
