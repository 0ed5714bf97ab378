/*
 * Describes one system tour slide: text, images, an optional icon and an optional button, plus the
 * current screen size category.
 */
using Prism.Commands;
using Microsoft.Maui.Controls;
using BadgerNotes.Enums;
using BadgerNotes.Helpers;

namespace BadgerNotes.Models.SystemTour
{
    public class SystemTourItem
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public ImageSource MainImageSource { get; set; }
        public bool IsFullWidthImage { get; set; }
        public string SupplementaryIcon { get; set; }
        public DelegateCommand ButtonCommand { get; set; }
        public string ButtonText { get; set; } = string.Empty;
        public double ImageScale { get; set; } = 1;
        /// <summary>
        /// Calls DeviceHelper on every read, so the value follows the device instead of being
        /// stored.
        /// </summary>
        public ScreenSize DeviceSize { get { return DeviceHelper.GetVerticalScreenSizeCategory(); } }
        public bool HasSupplementaryIcon => !string.IsNullOrEmpty(SupplementaryIcon);
        /// <summary>
        /// A button shows only when both text and command are set; ButtonText defaults to empty, so
        /// HasButton starts false.
        /// </summary>
        public bool HasButton => !string.IsNullOrEmpty(ButtonText) && ButtonCommand != null;
    }
}
