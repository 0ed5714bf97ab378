/*
 * Media kinds numbered from 1, so default zero matches neither.
 */
namespace BadgerNotes.Enums
{
   public enum BabyDiaryMediaType
    {
        Video = 1,
        Image = 2
     }
}
