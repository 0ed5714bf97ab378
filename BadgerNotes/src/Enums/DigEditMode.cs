/*
 * Four edit modes; the default zero value is NewDig.
 */
namespace BadgerNotes.Enums
{
    public enum DigEditMode
    {
        NewDig = 0,
        EditDig = 1,
        ViewDig = 2,
        RestrictedEditDig = 3
    }
}
