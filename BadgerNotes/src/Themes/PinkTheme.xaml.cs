namespace BadgerNotes.Themes;

/// <summary>
/// The pink theme's colours over <see cref="BaseTheme"/>; ThemeManager applies it.
/// </summary>
public partial class PinkTheme : ResourceDictionary
{
    public PinkTheme()
    {
        InitializeComponent();
    }
}
