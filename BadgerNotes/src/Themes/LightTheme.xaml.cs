namespace BadgerNotes.Themes;

/// <summary>
/// The light theme's colours over <see cref="BaseTheme"/>; ThemeManager applies it.
/// </summary>
public partial class LightTheme : ResourceDictionary
{
    public LightTheme()
    {
        InitializeComponent();
    }
}
