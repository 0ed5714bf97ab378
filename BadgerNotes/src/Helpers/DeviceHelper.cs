/*
 * Sorts the main display into a size category by its height in device-independent units, using
 * upper limits of 680, 760 and 840.
 */
using BadgerNotes.Enums;
using Microsoft.Maui.Devices;

namespace BadgerNotes.Helpers
{
    public static class DeviceHelper
    {
        public static ScreenSize GetVerticalScreenSizeCategory()
        {
            // Pixel height divided by density: for example, 2400 pixels at density 3 gives 800,
            // which lands in Medium.
            var screenHeight = Microsoft.Maui.Devices.DeviceDisplay.Current.MainDisplayInfo.Height / DeviceDisplay.Current.MainDisplayInfo.Density;

            if (screenHeight <= 680)
                return ScreenSize.ExtraSmall;

            if (screenHeight <= 760)
                return ScreenSize.Small;

            if (screenHeight <= 840)
                return ScreenSize.Medium;

            return ScreenSize.Large;
        }
    }
}
