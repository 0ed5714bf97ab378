/*
 * Declares one operation for clearing session and request-verification cookies.
 */
namespace Priderel.Shared.Mobile.Framework.Helpers
{
    public interface IHttpHelper
    {
        void ForceRemovalOfSessionAndRequestVerificationCookies();
    }
}
