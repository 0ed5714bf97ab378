/*
 * Controls the current activity's status bar. HideStatusBar saves the window flags and adds
 * Fullscreen, ShowStatusBar puts the saved flags back, and SetStatusBarColor sets the bar colour
 * and the light or dark text. Hide and Show share the saved flags, so they work as a pair, with
 * Hide called first.
 */
using Android.App;
using Android.Util;
using Android.Views;
using Priderel.Shared.Mobile.Framework.Helpers;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Platform;

namespace BadgerNotes.Helpers
{
    public class AndroidStatusBarHelper : IStatusBarHelper
    {
        /// <summary>
        /// This stays zero until HideStatusBar runs, so a ShowStatusBar with no Hide before it
        /// clears all window flags. A second Hide before Show saves flags that already include
        /// Fullscreen.
        /// </summary>
        private WindowManagerFlags _originalFlags;
        public void HideStatusBar()
        {
            if (Platform.CurrentActivity.Window == null)
            {
                return;
            }

            var attrs = Platform.CurrentActivity.Window.Attributes;
            _originalFlags = attrs.Flags;

            attrs.Flags |= WindowManagerFlags.Fullscreen;
            // Assigning Attributes back is what makes the window apply the changed flags.
            Platform.CurrentActivity.Window.Attributes = attrs;
        }

        public void ShowStatusBar()
        {
            var currentActivity = Platform.CurrentActivity;
            if (Platform.CurrentActivity.Window != null)
            {
                var attrs = Platform.CurrentActivity.Window.Attributes;
                attrs.Flags = _originalFlags;
                currentActivity.Window.Attributes = attrs;
            }
        }

        public void SetStatusBarColor(Color backgroundColor, bool hasLightText)
        {
            var window = Platform.CurrentActivity.Window;
            // Translucent status must be cleared and DrawsSystemBarBackgrounds set for the window
            // to paint the status bar colour.
            window.ClearFlags(WindowManagerFlags.TranslucentStatus);
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            window.SetStatusBarColor(backgroundColor.ToAndroid());

            window.SetTitleColor(Android.Graphics.Color.Black);

            // Reads the current system UI flags so that only LightStatusBar changes and the other
            // flags are kept.
            var flags = (int)window.DecorView.SystemUiVisibility;

            if (hasLightText)
            {
                flags &= ~(int)SystemUiFlags.LightStatusBar;
            }
            else
            {
                flags |= (int)SystemUiFlags.LightStatusBar; // Android docs specify that LightStatusBar should be used for DARK status bar text
            }

            window.DecorView.SystemUiVisibility = (StatusBarVisibility)flags;
        }
    }
}
