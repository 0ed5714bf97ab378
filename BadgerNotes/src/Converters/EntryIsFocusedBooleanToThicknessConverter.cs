/*
 * Gives a border thickness of 2 for a focused entry and 1 otherwise, with null treated as
 * unfocused. The results are boxed ints.
 */
using System.Globalization;
using Microsoft.Maui.Controls;

namespace BadgerNotes.Converters
{
    public class EntryIsFocusedBooleanToThicknessConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && (bool)value)
            {
                return 2;
            }

            return 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }
}
