/*
 * Picks an entry's colour from its focus state. A focused entry gets the Highlight resource.
 * Otherwise the colour comes from the resource key passed as the converter parameter, or from
 * TextGrey when no parameter is given.
 */
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace BadgerNotes.Converters
{
    public class EntryIsFocusedBooleanToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value counts as unfocused. If Highlight is missing from the resources, the
            // focused case also falls through to the parameter colour.
            if (Application.Current.Resources.TryGetValue("Highlight", out var highlightAsset)
                && value != null && (bool)value)
            {
                return (Color)highlightAsset;
            }

            // When a parameter is given it must be a string resource key, or the cast throws.
            Application.Current.Resources.TryGetValue(parameter is not null ? (string)parameter : "TextGrey", out var color);

            return (Color)color;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }
}
