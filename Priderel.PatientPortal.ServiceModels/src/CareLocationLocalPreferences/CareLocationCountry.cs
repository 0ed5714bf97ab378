/*
 * Country.ConvertDBSyncCountryToEnum never returns Unknown, though zero remains the default for an
 * unset field.
 */
namespace Priderel.PatientPortal.ServiceModels.CareLocationLocalPreferences
{
    public enum CareLocationCountry
    {
        Unknown      = 0,
        Scotland     = 1,
        Wales        = 2,
        England      = 3,
        NorthernIreland = 4,
        NewZealand   = 5,
        Australia    = 6
    }
}
