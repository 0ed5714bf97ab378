// Stand-in for CommunityToolkit.Maui: the builder call, the InvertedBoolConverter the XAML uses under the
// toolkit xmlns, and the StatusBar, which is the phone's: the colour set is recorded, nothing is drawn.
// Also the namespaces the app (and 005's ported Xamarin.CommunityToolkit.Extensions import) imports
// without using anything from them.
using System.Globalization;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Converters")]

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Converters
{
    public class InvertedBoolConverter : IValueConverter
    {
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => !(bool)value!;
        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => !(bool)value!;
    }
}

namespace CommunityToolkit.Maui.Core.Platform
{
    public static class StatusBar
    {
        /// <summary>The colour the app last gave the status bar.</summary>
        public static Color? Color { get; private set; }

        public static void SetColor(Color color) => Color = color;
    }
}

namespace CommunityToolkit.Maui.Alerts { internal static class NamespaceAnchor { } }
namespace CommunityToolkit.Maui.Behaviors { internal static class NamespaceAnchor { } }
namespace CommunityToolkit.Maui.Extensions { internal static class NamespaceAnchor { } }
namespace CommunityToolkit.Maui.Primitives { internal static class NamespaceAnchor { } }
namespace CommunityToolkit.Maui.Views { internal static class NamespaceAnchor { } }
