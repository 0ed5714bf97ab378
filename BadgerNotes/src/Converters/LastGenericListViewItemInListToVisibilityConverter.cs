/*
 * Hides the bottom border of the last GenericListViewItem in a list. Convert returns false for the
 * item that matches the last entry of the bound ItemList and true for every other item. Deriving
 * from BindableObject lets ItemList be bound on the converter instance itself. ItemList must be
 * set before any item is converted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BadgerNotes.Models.Shared;
using Microsoft.Maui.Controls;

namespace BadgerNotes.Converters
{
    public class LastGenericListViewItemInListToVisibilityConverter : BindableObject, IValueConverter
    {
        /// <summary>
        /// The default mode is OneWay and the default value is null, so the list has to be supplied
        /// through a binding or a setter.
        /// </summary>
        public static readonly BindableProperty ItemListProperty = BindableProperty.Create(
                propertyName: "ItemList",
                returnType: typeof(List<Models.Shared.GenericListViewItem>),
                declaringType: typeof(LastGenericListViewItemInListToVisibilityConverter),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay);

        public List<Models.Shared.GenericListViewItem> ItemList
        {
            get => (List<Models.Shared.GenericListViewItem>)GetValue(ItemListProperty);
            set => SetValue(ItemListProperty, value);
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // A non-null value of any other type becomes null here and is rejected just below.
            var currentItem = value as Models.Shared.GenericListViewItem;

            if (currentItem == null)
            {
                throw new ArgumentException("You must pass a GenericListViewItem to LastGenericListViewItemInListToVisibilityConverter");
            }

            //if it's the last item in the list, make the bottom border visibility false
            return ItemList.LastOrDefault() == currentItem ? false : true;
           
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
