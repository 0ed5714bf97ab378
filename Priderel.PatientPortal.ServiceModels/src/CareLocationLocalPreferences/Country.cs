/*
 * Maps short lowercase country codes from a synced source to CareLocationCountry, with England as
 * the fallback.
 */
namespace Priderel.PatientPortal.ServiceModels.CareLocationLocalPreferences
{
    public static class Country
    {
        public static CareLocationCountry ConvertDBSyncCountryToEnum(string country)
        {
            // Matching is exact and case-sensitive, so "Wales" or "NZ" falls through to the
            // default.
            switch (country)
            {
                case "aus":
                    return CareLocationCountry.Australia;

                case "scotland":
                    return CareLocationCountry.Scotland;

                case "nz":
                    return CareLocationCountry.NewZealand;

                case "wales":
                    return CareLocationCountry.Wales;

                case "england":
                    return CareLocationCountry.England;

                case "ni":
                    return CareLocationCountry.NorthernIreland;

                // Null, empty and unlisted codes all map to England rather than Unknown.
                default:
                    return CareLocationCountry.England;
            }
        }
    }
}
