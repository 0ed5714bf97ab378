using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;

namespace BadgerNotes.Helpers
{
    /// <summary>
    /// Reads values from the application-wide resource dictionary.
    /// </summary>
    public static class ResourceHelper
    {
        /// <summary>
        /// Returns null when the key is missing or holds null; otherwise returns the value's
        /// ToString().
        /// </summary>
        public static string GetNamedResourceString(string resourceName)
        {
            string v;
            Application.Current.Resources.TryGetValue(resourceName, out object value);

            if(value == null)
            {
                return null;
            }
            else
            {
                v = value.ToString();
            }

            return v;
        }

        public static string GetOnPlatformNamedResourceString(string resourceName)
        {
            Application.Current.Resources.TryGetValue(resourceName, out object value);
            // The app's dictionaries hold the font names as plain strings, which the pages also cast
            // to string; an OnPlatform<string> gives the value for the running platform. A missing
            // key or another type fails here rather than returning null.
            string v = value as string ?? (string)(OnPlatform<string>)value;

            return v;
        }

        public static Color GetNamedResourceColor(string resourceName)
        {
            Application.Current.Resources.TryGetValue(resourceName, out object value);

            // A missing key falls back to black, but a value that is not a Color throws on the
            // cast.
            return value == null ? Colors.Black : (Color)value;
        }
    }
}
