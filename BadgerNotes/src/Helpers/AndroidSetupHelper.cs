/*
 * Returns the device's Android ID from secure settings, read through the application context's
 * content resolver.
 */
using Android.App;
using Android.Provider;
using Priderel.Shared.Mobile.Framework.Helpers;

namespace BadgerNotes.Helpers
{
    public class AndroidSetupHelper : ISetupHelper
    {
        public string GetDeviceId()
        {
            return Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
        }
    }
}
