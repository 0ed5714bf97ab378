/*
 * Supplies the Android IHttpHelper; its cookie-removal method returns without doing anything.
 */
using Priderel.Shared.Mobile.Framework.Helpers;

namespace BadgerNotes.Helpers
{
    public class AndroidHttpHelper : IHttpHelper
    {
        public void ForceRemovalOfSessionAndRequestVerificationCookies()
        {
         
        }
    }
}
