/*
 * Contract for reading and setting the app theme from six ThemeType values, plus a change event.
 */
namespace BadgerNotes.Themes;
public interface IThemeManager
{
  event EventHandler AppThemeChanged;
  ThemeType? CurrentTheme { get; }
  bool SetTheme(ThemeType theme);
  void SetTheme();
  List<AppTheme> GetThemes();
}

public enum ThemeType
{
  Light,
  Dark,
  Green,
  Blue,
  Pink,
  Yellow
}
