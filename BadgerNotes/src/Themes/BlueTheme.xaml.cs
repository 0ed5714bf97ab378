namespace BadgerNotes.Themes;

/// <summary>
/// The blue theme's colours over <see cref="BaseTheme"/>; ThemeManager applies it.
/// </summary>
public partial class BlueTheme : ResourceDictionary
{
    public BlueTheme()
    {
        InitializeComponent();
    }
}
