// Stand-in for Microsoft.Maui.Controls.Compatibility's hosting call (UseMauiCompatibility). The legacy
// layouts the pages use (Compatibility.RelativeLayout) ship in Microsoft.Maui.Controls itself and only ask
// that compatibility be switched on; there are no legacy renderers to register on a phone with no screen.
using System.Reflection;

namespace Microsoft.Maui.Controls.Hosting;

public static class CompatibilityHostingExtensions
{
    /// <summary>Switches on MAUI's own compatibility check, which the legacy layouts read.</summary>
    public static MauiAppBuilder UseMauiCompatibility(this MauiAppBuilder builder)
    {
        typeof(Label).Assembly.GetType("Microsoft.Maui.Controls.Hosting.CompatibilityCheck")!
            .GetMethod("UseCompatibility", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, null);
        return builder;
    }
}
