namespace BadgerNotes.Themes;

/// <summary>
/// The green theme's colours over <see cref="BaseTheme"/>; ThemeManager applies it.
/// </summary>
public partial class GreenTheme : ResourceDictionary
{
    public GreenTheme()
    {
        InitializeComponent();
    }
}
