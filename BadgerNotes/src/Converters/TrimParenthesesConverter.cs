using System.Globalization;
using Microsoft.Maui.Controls;

namespace BadgerNotes.Converters
{
    /// <summary>
    /// Drops the parentheses around a subtitle such as "(English)"; any other value is returned as it is.
    /// </summary>
    public class TrimParenthesesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string text && text.StartsWith('(') && text.EndsWith(')') ? text[1..^1] : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }
}
