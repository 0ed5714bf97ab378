namespace Priderel.Shared.Mobile.Framework.Popup.Models
{
    /// <summary>
    /// One row of the filter popup: an icon glyph, its text and whether it is the current filter.
    /// </summary>
    public class FilterItemModel
    {
        public string Glyph { get; set; }
        public string Description { get; set; }
        public bool IsSelected { get; set; }
    }
}
