/*
 * Colours a timeline filter by its IsSelected flag, using Highlight when selected and
 * BuddyInputGrey when not.
 */
using System;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;
namespace BadgerNotes.Converters
{
    public class TimelineFilterIsSelectedToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isSelected = false;

            //validate value being passed is the IsSelected boolean value
            if (value is bool)
            {
                isSelected = (bool)value;
            }
            else
            {
                return new ArgumentException("You must pass the IsSelected boolean to TimelineFilterToColorConverter");
            }

            // Both resources must exist whichever state applies. The short-circuit means
            // BuddyInputGrey is looked up only after Highlight is found.
            if (!Application.Current.Resources.TryGetValue("Highlight", out object highlight) || !Application.Current.Resources.TryGetValue("BuddyInputGrey", out object buddyinputgrey))
                throw new Exception("You must define Highlight and BuddyInputGrey color values in your theme in order to use TimelineFilterToColorConverter.");

            // The resource objects are returned as they are, without a cast, so whatever type the
            // theme stores is passed to the bound property.
            return !isSelected  ? buddyinputgrey : highlight;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns null instead of converting back, so only one-way bindings make sense.
            return null;
        }
    }
}
