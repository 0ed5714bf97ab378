/*
 * Reference library kinds; NeonatalGlossary, at zero, is the default.
 */
namespace Priderel.PatientPortal.ServiceModels.ReferenceLibraries
{
    public enum ReferenceLibrary
    {
        NeonatalGlossary = 0,
        MaternityNotesSmartLeaflets = 1
    }
}
