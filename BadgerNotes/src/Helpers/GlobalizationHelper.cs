/*
 * Maps a three-letter language code to a CultureInfo. A fixed set of codes gets a chosen regional
 * or neutral culture. Any other code is looked up among all cultures by three-letter ISO name, and
 * the invariant culture is the fallback.
 */
using System.Globalization;
using System.Linq;

namespace BadgerNotes.Helpers
{
    public static class GlobalizationHelper
    {
        public static CultureInfo GetCultureFromLanguage(string languageCode)
        {
            switch (languageCode)
            {
                case "eng":
                    return CultureInfo.GetCultureInfo("en-GB");
                case "ben":
                    return CultureInfo.GetCultureInfo("bn-IN");
                case "cym":
                    return CultureInfo.GetCultureInfo("cy");
                case "lit":
                    return CultureInfo.GetCultureInfo("lt");
                case "pan":
                    return CultureInfo.GetCultureInfo("pa");
                case "pol":
                    return CultureInfo.GetCultureInfo("pl");
                case "por":
                    return CultureInfo.GetCultureInfo("pt-PT");
                case "ron":
                    return CultureInfo.GetCultureInfo("ro");
                case "spa":
                    return CultureInfo.GetCultureInfo("es-ES");
                case "som":
                    return CultureInfo.GetCultureInfo("so-SO");
                default:
                    {
                        // Reached for every code not listed above, including null; Equals with a
                        // null argument returns false, so null ends at the invariant culture.
                        var cultures = CultureInfo.GetCultures(CultureTypes.AllCultures);
                        // FirstOrDefault keeps the first match in GetCultures order, so a code
                        // shared by a neutral culture and its regional variants yields whichever
                        // comes first.
                        var language = cultures.FirstOrDefault(p => p.ThreeLetterISOLanguageName.Equals(languageCode, System.StringComparison.InvariantCultureIgnoreCase));

                        return language ?? CultureInfo.InvariantCulture;
                    }
            }
        }
    }
}
