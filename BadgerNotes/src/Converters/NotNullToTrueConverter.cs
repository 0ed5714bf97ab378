using System.Globalization;
using Microsoft.Maui.Controls;

namespace BadgerNotes.Converters
{
    /// <summary>
    /// True for any value, false for null: shows a view only while its bound value is set.
    /// </summary>
    public class NotNullToTrueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value != null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }
}
