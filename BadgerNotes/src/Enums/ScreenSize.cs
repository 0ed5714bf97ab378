/*
 * Screen sizes implicitly numbered 0 to 3, Large through ExtraSmall.
 */
namespace BadgerNotes.Enums;

public enum ScreenSize
{
    Large,
    Medium,
    Small,
    ExtraSmall
}
