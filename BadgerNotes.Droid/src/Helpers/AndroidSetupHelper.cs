/*
 * Returns the Android secure settings ID as the device identifier. It is read through the
 * application context, so no activity is needed.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Provider;
using Priderel.Shared.Mobile.Framework.Helpers;
using Priderel.Shared.Mobile.Framework.Models;
using Prism.Ioc;
using Xamarin.CommunityToolkit.Extensions;

namespace BadgerNotes.Droid.Helpers
{
    public class AndroidSetupHelper : ISetupHelper
    {
        public string GetDeviceId()
        {
            return Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Settings.Secure.AndroidId);
        }
    }
}
