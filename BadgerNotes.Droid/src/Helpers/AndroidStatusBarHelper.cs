/*
 * Hides, restores and colours the Android status bar of the current activity. HideStatusBar saves
 * the window flags in a field before adding the fullscreen flag, and ShowStatusBar writes that
 * saved value back. The two calls are therefore meant to be used in pairs.
 */
using Android.Views;
using Priderel.Shared.Mobile.Framework.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BadgerNotes.Droid.Helpers
{
    public class AndroidStatusBarHelper : IStatusBarHelper
    {
        /// <summary>
        /// This holds the flags saved by the last HideStatusBar call. If ShowStatusBar runs first,
        /// it writes the default value and clears every window flag. Calling HideStatusBar twice
        /// saves flags that already include fullscreen, so the bar stays hidden after
        /// ShowStatusBar.
        /// </summary>
        WindowManagerFlags _originalFlags;

        public void HideStatusBar()
        {
            if (Platform.CurrentActivity.Window == null)
            {
                return;
            }

            WindowManagerLayoutParams attrs = Platform.CurrentActivity.Window.Attributes;
            _originalFlags = attrs.Flags;
            attrs.Flags |= WindowManagerFlags.Fullscreen;
            // The attributes object must be assigned back to the window for the changed flags to
            // take effect.
            Platform.CurrentActivity.Window.Attributes = attrs;
        }
        public void ShowStatusBar()
        {
            var context = Platform.CurrentActivity;

            if (Platform.CurrentActivity.Window == null)
            {
                return;
            }

            WindowManagerLayoutParams attrs = Platform.CurrentActivity.Window.Attributes;
            // This replaces all window flags with the saved set, so any flags changed by other
            // code since HideStatusBar are undone as well.
            attrs.Flags = _originalFlags;
            context.Window.Attributes = attrs;
        }

        public void SetStatusBarColor(Color backgroundColor, bool hasLightText)
        {
            var window = Platform.CurrentActivity.Window;
            // Android draws the status bar colour only when the translucent flag is cleared and
            // the draws-system-bar-backgrounds flag is set.
            window.ClearFlags(WindowManagerFlags.TranslucentStatus);
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            window.SetStatusBarColor(((System.Drawing.Color)backgroundColor).ToPlatformColor());

            window.SetTitleColor(Android.Graphics.Color.Black);
            int flags = (int)window.DecorView.SystemUiVisibility;
            // LightStatusBar gives dark icons over a light bar. It is cleared when light text is
            // wanted and set otherwise, and all other visibility bits are kept.
            if (hasLightText)
            {
                flags &= ~(int)SystemUiFlags.LightStatusBar;
            }
            else
            {
                flags |= (int)SystemUiFlags.LightStatusBar;
            }

            window.DecorView.SystemUiVisibility = (StatusBarVisibility)flags;
        }
    }
}
