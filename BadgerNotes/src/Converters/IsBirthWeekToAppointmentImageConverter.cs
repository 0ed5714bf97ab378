/*
 * Picks the appointment timeline icon, using the green variant of the file during birth week.
 */
using System;
using BadgerNotes.Helpers;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
namespace BadgerNotes.Converters
{
    public class IsBirthWeekToAppointmentImageConverter: IValueConverter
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
                return new ArgumentException("You must pass a boolean to IsBirthWeekToAppointmentImageConverter");
            }

            // The image name comes from the same helper that the timeline entry converter uses, so
            // both converters build file names the same way.
            string imageName = TimelineHelper.ConvertTypeToImageName(BadgerNotes.Enums.TimelineEntryItemType.Appointment);
            string color = isBirthWeek ? "green" : string.Empty; 

            // If the helper returns a name N, a birth week gives "iconNgreen.png" and any other
            // week gives "iconN.png". A file with each name must therefore exist.
            return ImageSource.FromFile("icon" + imageName + color + ".png");
        }

        public object ConvertBack(object value, Type targetType, object parameter,  System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
