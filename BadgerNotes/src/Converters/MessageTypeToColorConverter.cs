/*
 * Maps a push-notification MessageType to a colour from the application's resources. Red, amber
 * and informational readings each get their own warning or info colour. Notifications and every
 * other message type get BuddySecondary.
 */
using System;
using Priderel.PatientPortal.ServiceModels.PushNotifications;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
namespace BadgerNotes.Converters
{
    public class MessageTypeToColorConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed MessageType; anything else makes this unboxing throw.
            MessageType messageType = (MessageType)value;
            if (messageType == Priderel.PatientPortal.ServiceModels.PushNotifications.MessageType.Notification)
            {
                // The TryGetValue result is ignored, and the found value is cast straight to
                // Color, so each key used here must exist and hold a Color.
                Application.Current.Resources.TryGetValue("BuddySecondary", out var color);
                return (Color)color;
            }
            else if (messageType == Priderel.PatientPortal.ServiceModels.PushNotifications.MessageType.RedWarningReading)
            {
                Application.Current.Resources.TryGetValue("SevereWarning", out var color);
                return (Color)color;

            }
            else if (messageType == Priderel.PatientPortal.ServiceModels.PushNotifications.MessageType.AmberWarningReading)
            {
                Application.Current.Resources.TryGetValue("Warning", out var color);
                return (Color)color;
            }
            else if (messageType == Priderel.PatientPortal.ServiceModels.PushNotifications.MessageType.InformationalReading)
            {
                Application.Current.Resources.TryGetValue("Info", out var color);
                return (Color)color;
            }


            // Any type not matched above, including types added to the enum later, falls back to
            // the same colour as Notification.
            Application.Current.Resources.TryGetValue("BuddySecondary", out var defaultColor);
            return (Color)defaultColor;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns null instead of converting back, so only one-way bindings make sense.
            return null;
        }
    }
}
