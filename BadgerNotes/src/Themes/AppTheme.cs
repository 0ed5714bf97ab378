namespace BadgerNotes.Themes;

/// <summary>
/// A theme the user can choose, as the colour settings list shows it.
/// </summary>
public class AppTheme
{
  public ThemeType ThemeId { get; set; }
  public string ThemeName { get; set; }
  public Color ThemeColor { get; set; }
  public Color ThemeBorderColor { get; set; }
  public bool IsSelected { get; set; }
  public bool HasCellSeparator { get; set; }
}
