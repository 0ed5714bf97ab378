/*
 * Hides the soft keyboard for the current Android activity and clears focus from its window.
 */
using Android.Content;
using Android.OS;
using Android.Views.InputMethods;
using Priderel.Shared.Mobile.Framework.Helpers;
using Microsoft.Maui.ApplicationModel;

namespace BadgerNotes.Helpers
{
    public class AndroidKeyboardHelper : IKeyboardHelper
    {
        public void HideKeyboard()
        {
            var activity = Platform.CurrentActivity;

            var inputMethodManager = activity?.GetSystemService(Context.InputMethodService) as InputMethodManager;

            if (inputMethodManager != null && activity != null)
            {
                // The token is null when no view has focus. DecorView.ClearFocus then drops any
                // remaining focus so no field stays focused.
                var token = activity.CurrentFocus?.WindowToken;
                inputMethodManager.HideSoftInputFromWindow(token, HideSoftInputFlags.None);

                activity.Window?.DecorView.ClearFocus();
            }
        }
    }
}
