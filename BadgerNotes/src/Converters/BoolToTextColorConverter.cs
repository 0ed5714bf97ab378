/*
 * Maps a bool to a text colour. True gives the app resource named ErrorRed and false gives
 * transparent. The bound value must be a non-null bool, and ConvertBack returns null.
 */
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace BadgerNotes.Converters
{
    public class BoolToTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)value)
            {
                Application.Current.Resources.TryGetValue("ErrorRed", out var color);
                return (Color)color;
            }

            return Colors.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }
}
