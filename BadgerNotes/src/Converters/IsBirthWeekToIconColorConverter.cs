/*
 * Maps a birth-week flag to an icon colour taken from the application's resources: BirthTextColor
 * when true and Highlight when false.
 */
using System;
using BadgerNotes.Helpers;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
namespace BadgerNotes.Converters
{
    public class IsBirthWeekToIconColorConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,System.Globalization.CultureInfo culture)
        {
            bool isBirthWeek = false;

            //validate value being passed is a boolean
            if(value is bool)
            {
                isBirthWeek = (bool)value;
            }
            else
            {
                return new ArgumentException("You must pass a boolean to IsBirthWeekToIconColorConverter");
            }

            // Both resources must exist even though only one is used, so a missing BirthTextColor
            // throws even for false. Because of the short-circuit, BirthTextColor is looked up
            // only once Highlight has been found.
            if (!Application.Current.Resources.TryGetValue("Highlight", out object highlight) || !Application.Current.Resources.TryGetValue("BirthTextColor", out object birthtextcolor))
                throw new Exception("You must define Highlight and BirthTextColor color values in your theme in order to use IsBirthWeekToIconColorConverter.");

            // Each resource must hold a Color, or this cast throws InvalidCastException.
            return isBirthWeek ? (Color)birthtextcolor : (Color)highlight; 
        }

        public object ConvertBack(object value, Type targetType, object parameter,  System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
