// Stands in for the FontAwesome Pro Regular glyph constants class (icon-font code points used via x:Static).
namespace BadgerNotes.Resources.Strings
{
    public static class FontAwesomeProRegular
    {
        public const string Certificate = "\uf0a3";
    }
}
