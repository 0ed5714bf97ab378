/*
 * Gives the timeline icon for an entry by mapping the entry's Type to an image name and loading
 * the matching "icon" file.
 */
using System;
using BadgerNotes.Models.Timeline;
using BadgerNotes.Enums;
using Microsoft.Maui.Controls;
using BadgerNotes.Helpers;
using Microsoft.Maui.Graphics;
namespace BadgerNotes.Converters
{
    public class TimelineEntryItemDisplayModelToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value gives null, so an unbound or empty row shows no image.
            if (value == null)
            {
                return null;
            }

            var timelineEntryItemDisplayModel = value as TimelineEntryItemDisplayModel;

            // Any non-null value of another type throws, so the as-cast above never yields null
            // past this point.
            if(!(value is TimelineEntryItemDisplayModel))
            {
                throw new ArgumentException("You must pass a TimelineEntryItemDisplayModel to the TimelineEntryItemDisplayModelToImageConverter.");
            }

            string imageName = TimelineHelper.ConvertTypeToImageName(timelineEntryItemDisplayModel.Type);

            // If the helper returns a name N, the file loaded is "iconN.png", with no colour
            // suffix.
            return ImageSource.FromFile("icon" + imageName + ".png");
        }

        public object ConvertBack(object value, Type targetType, object parameter,  System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
