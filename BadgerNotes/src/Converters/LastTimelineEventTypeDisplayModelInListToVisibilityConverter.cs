/*
 * Works like the generic list item converter but for TimelineEventTypeDisplayModel rows. Convert
 * returns false, hiding the bottom border, only for the event that matches the last entry of the
 * bound EventList, and true otherwise. Because the converter is a BindableObject, EventList can be
 * bound in XAML. EventList must be set before any row is converted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;

namespace BadgerNotes.Converters
{
    public class LastTimelineEventTypeDisplayModelInListToVisibilityConverter : BindableObject, IValueConverter
    {
        /// <summary>
        /// The default value is null and the default mode is OneWay, so the list must be provided
        /// through a binding or a setter before use.
        /// </summary>
        public static readonly BindableProperty EventListProperty = BindableProperty.Create(
                propertyName: "EventList",
                returnType: typeof(List<Models.Timeline.TimelineEventTypeDisplayModel>),
                declaringType: typeof(LastTimelineEventTypeDisplayModelInListToVisibilityConverter),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay);

        public List<Models.Timeline.TimelineEventTypeDisplayModel> EventList
        {
            get => (List<Models.Timeline.TimelineEventTypeDisplayModel>)GetValue(EventListProperty);
            set => SetValue(EventListProperty, value);
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // The as-cast turns a value of any other type into null, which the check below then
            // rejects with an exception.
            var currenttimelineeventtypedisplaymodel = value as Models.Timeline.TimelineEventTypeDisplayModel;

            if (currenttimelineeventtypedisplaymodel == null)
            {
                throw new ArgumentException("You must pass a TimelineEventTypeDisplayModel to LastTimelineEventTypeDisplayModelInListToVisibilityConverter");
            }

            //if it's the last item in the list, make the bottom border visibility false
            return EventList.LastOrDefault() == currenttimelineeventtypedisplaymodel ? false : true;
           
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
