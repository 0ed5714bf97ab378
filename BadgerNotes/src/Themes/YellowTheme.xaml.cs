namespace BadgerNotes.Themes;

/// <summary>
/// The yellow theme's colours over <see cref="BaseTheme"/>; ThemeManager applies it.
/// </summary>
public partial class YellowTheme : ResourceDictionary
{
    public YellowTheme()
    {
        InitializeComponent();
    }
}
