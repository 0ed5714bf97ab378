/*
 * Two environment countries; the default zero value is UK.
 */
namespace BadgerNotes.Enums
{
    public enum EnvironmentCountry
    {
        UK = 0,
        NZ = 1
    }
}
