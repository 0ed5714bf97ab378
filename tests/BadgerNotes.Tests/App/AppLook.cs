using System.Reflection;
using BadgerNotes.Themes;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Storage;

namespace BadgerNotes.Tests.App;

/// <summary>
/// The app's look as App.xaml and MauiProgram's start give it, for tests that open pages:
/// Colors.xaml and Styles.xaml merged into Application.Current's resources through their Source,
/// as App.xaml merges them, and the stored theme applied by ThemeManager (the light theme until one
/// is stored). Install the phone first: the theme is kept in its preferences.
/// </summary>
public static class AppLook
{
    public static ThemeManager Install(IPreferences? preferences = null)
    {
        Application.Current ??= new Application();
        var resources = Application.Current.Resources;
        foreach (var source in new[] { "Resources/Styles/Colors.xaml", "Resources/Styles/Styles.xaml" })
        {
            // Once only, as App.xaml merges them once (an App made from App.xaml has them already).
            if (resources.MergedDictionaries.Any(d => d.Source?.OriginalString.StartsWith(source) == true))
                continue;
            // The class the XAML compiler made for the file, created as App.xaml's compiled Source does.
            var compiled = typeof(ThemeManager).Assembly.GetCustomAttributes<XamlResourceIdAttribute>().Single(a => a.Path == "src/" + source).Type;
            var dictionary = new ResourceDictionary();
            typeof(ResourceDictionary).GetMethod(nameof(ResourceDictionary.SetAndCreateSource))!.MakeGenericMethod(compiled)
                .Invoke(dictionary, [new Uri(source, UriKind.Relative)]);
            resources.MergedDictionaries.Add(dictionary);
        }

        var themeManager = new ThemeManager(preferences ?? Preferences.Default);
        themeManager.SetTheme();
        return themeManager;
    }
}
