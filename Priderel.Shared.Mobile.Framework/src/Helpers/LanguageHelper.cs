using System.Globalization;
using Microsoft.Maui.Storage;

namespace Priderel.Shared.Mobile.Framework.Helpers
{
    public static class LanguageHelper
    {
        /// <summary>
        /// The preference under which the app keeps the chosen language's two-letter code.
        /// </summary>
        public const string PreferredLanguageKey = "PreferredLanguage";

        /// <summary>
        /// Makes the chosen language the UI culture; with no choice stored the culture stays.
        /// </summary>
        public static void SyncCultureWithSettingInApp()
        {
            var code = Preferences.Default.Get(PreferredLanguageKey, (string)null);
            if (!string.IsNullOrEmpty(code))
                CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo(code);
        }
    }
}
