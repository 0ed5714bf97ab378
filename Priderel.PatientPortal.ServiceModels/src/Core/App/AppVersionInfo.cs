/*
 * Pairs a platform with the lowest app version it supports, which is kept as a string.
 */
using Priderel.PatientPortal.ServiceModels.Helpers;

namespace Priderel.PatientPortal.ServiceModels.Core.App
{
    public class AppVersionInfo
    {
        /// <summary>
        /// This constructor is protected, so outside code must supply both values through the
        /// public constructor.
        /// </summary>
        protected AppVersionInfo()
        {
        }

        public AppVersionInfo(MobileAppHelpers.Platform platform, string minimumSupportedAppVersion)
        {
            Platform = platform;
            MinimumSupportedAppVersion = minimumSupportedAppVersion;
        }

        public MobileAppHelpers.Platform Platform { get; set; }

        public string MinimumSupportedAppVersion { get; set; }        
    }
}
