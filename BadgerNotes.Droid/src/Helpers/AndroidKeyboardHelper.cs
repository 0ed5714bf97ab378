/*
 * Hides the on-screen keyboard for the current activity and clears focus from its window. This
 * keeps an edit field from taking focus back and reopening the keyboard.
 */
using Android.Content;
using Android.Views.InputMethods;
using Priderel.Shared.Mobile.Framework.Helpers;
using Xamarin.Essentials;

namespace BadgerNotes.Droid.Helpers
{
    public class AndroidKeyboardHelper : IKeyboardHelper
    {
        public void HideKeyboard()
        {
            var activity = Platform.CurrentActivity;

            var inputMethodManager = activity?.GetSystemService(Context.InputMethodService) as InputMethodManager;
            // Nothing happens when there is no current activity or no input method service.
            if (inputMethodManager != null && activity != null)
            {
                // With no focused view the token is null, and the hide request is still sent with
                // that null token.
                var token = activity.CurrentFocus?.WindowToken;
                inputMethodManager.HideSoftInputFromWindow(token, HideSoftInputFlags.None);
                 
                // Clearing focus on the root view is the step that stops the focused field from
                // regaining focus.
                activity.Window?.DecorView.ClearFocus();
            }
        }
    }
}
