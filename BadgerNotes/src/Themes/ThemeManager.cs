using BadgerNotes.Models;
using BadgerNotes.Resources.Strings;

namespace BadgerNotes.Themes;

/// <summary>
/// Puts the chosen theme's dictionary into the app's resources, so that every DynamicResource
/// lookup follows it, and keeps the choice in preferences for the next start.
/// </summary>
public class ThemeManager : IThemeManager
{
    private readonly IPreferences _preferences;

    /// <summary>
    /// The six themes in the order the colour settings list shows them.
    /// </summary>
    private static readonly (ThemeType Theme, Func<string> Name, Func<ResourceDictionary> Create)[] Themes =
    {
        (ThemeType.Light, () => AppResources.ThemeLight, () => new LightTheme()),
        (ThemeType.Dark, () => AppResources.ThemeDark, () => new DarkTheme()),
        (ThemeType.Green, () => AppResources.ThemeGreen, () => new GreenTheme()),
        (ThemeType.Blue, () => AppResources.ThemeBlue, () => new BlueTheme()),
        (ThemeType.Pink, () => AppResources.ThemePink, () => new PinkTheme()),
        (ThemeType.Yellow, () => AppResources.ThemeYellow, () => new YellowTheme())
    };

    public event EventHandler AppThemeChanged;

    public ThemeType? CurrentTheme { get; private set; }

    public ThemeManager(IPreferences preferences)
    {
        _preferences = preferences;
    }

    public bool SetTheme(ThemeType theme)
    {
        var resources = Application.Current?.Resources;
        var entry = Themes.FirstOrDefault(t => t.Theme == theme);
        // Nothing to apply to, or a value that is no theme (such as a stale stored number).
        if (resources == null || entry.Create == null)
            return false;

        // Every theme dictionary merges BaseTheme; the previous one goes, so it cannot shadow the new one.
        foreach (var previous in resources.MergedDictionaries.Where(d => d.MergedDictionaries.Any(m => m is BaseTheme)).ToList())
            resources.MergedDictionaries.Remove(previous);
        resources.MergedDictionaries.Add(entry.Create());

        CurrentTheme = theme;
        _preferences.Set(SettingsKeys.SelectedTheme, (int)theme);
        AppThemeChanged?.Invoke(this, EventArgs.Empty);
        return true;
    }

    /// <summary>
    /// Applies the theme chosen last time; the light theme until one has been chosen.
    /// </summary>
    public void SetTheme()
    {
        SetTheme((ThemeType)_preferences.Get(SettingsKeys.SelectedTheme, (int)ThemeType.Light));
    }

    /// <summary>
    /// Each theme with its name, the page background it gives as its colour and the current one
    /// selected; every row but the last has a separator below it.
    /// </summary>
    public List<AppTheme> GetThemes()
    {
        return Themes.Select((t, index) =>
        {
            var dictionary = t.Create();
            return new AppTheme
            {
                ThemeId = t.Theme,
                ThemeName = t.Name(),
                ThemeColor = (Color)dictionary["DefaultBackgroundColor"],
                ThemeBorderColor = (Color)dictionary["BorderColor"],
                IsSelected = t.Theme == CurrentTheme,
                HasCellSeparator = index < Themes.Length - 1
            };
        }).ToList();
    }
}
