namespace BadgerNotes.Themes;

/// <summary>
/// The dark theme's colours over <see cref="BaseTheme"/>; ThemeManager applies it.
/// </summary>
public partial class DarkTheme : ResourceDictionary
{
    public DarkTheme()
    {
        InitializeComponent();
    }
}
