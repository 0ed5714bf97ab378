// Stand-in for Syncfusion.Maui.Core's hosting extension and Syncfusion.Licensing: the stand-in controls need
// no handlers registered, and a licence is accepted without licensing anything (there is no key to check).
namespace Syncfusion.Maui.Core.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder ConfigureSyncfusionCore(this MauiAppBuilder builder) => builder;
    }
}

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
            // Nothing is licensed: the stand-ins never check for a licence.
        }
    }
}

namespace Syncfusion.Maui.Core.Extensions
{
    // The app imports this namespace without using anything from it.
    internal static class NamespaceAnchor { }
}
