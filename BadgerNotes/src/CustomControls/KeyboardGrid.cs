/*
 * Subclasses Grid with an empty constructor, adding no members yet.
 */
namespace BadgerNotes.CustomControls;
public class KeyboardGrid:Grid
{
    public KeyboardGrid()
    {
    }
}
