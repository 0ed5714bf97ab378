using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Priderel.Shared.Mobile.Framework.Extensions;

namespace BadgerNotes.Converters
{
    /// <summary>
    /// Cuts a page title to the characters that fit the share of the screen's width given as the
    /// parameter (such as 0.5), a character of the title font taken as TitleCharacterWidth units wide.
    /// </summary>
    public class TruncateTitleConverter : IValueConverter
    {
        private const double TitleCharacterWidth = 8.5;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var share = double.Parse(parameter?.ToString() ?? "1", CultureInfo.InvariantCulture);
            var display = DeviceDisplay.MainDisplayInfo;
            return ((string)value).Truncate((int)(display.Width / display.Density * share / TitleCharacterWidth));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }
}
