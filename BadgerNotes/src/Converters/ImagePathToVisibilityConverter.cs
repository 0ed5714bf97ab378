/*
 * Tells whether a bound ImageSource has anything to show. It returns false for null or an empty
 * source and true otherwise, typically for driving IsVisible.
 */
using System;
using Microsoft.Maui.Controls;

namespace BadgerNotes.Converters
{
    public class ImagePathToVisibilityConverter : BindableObject, IValueConverter
    {       
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A non-null value that is not an ImageSource makes this cast throw
            // InvalidCastException.
            if (value == null || ((ImageSource)value).IsEmpty)
            {
                return false;
            }

            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
