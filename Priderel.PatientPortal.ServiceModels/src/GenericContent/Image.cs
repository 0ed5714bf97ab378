/*
 * A content item tagged ContentType.Image that holds a path, alt text, an optional maximum height
 * and width, and an optional URL; the two sizes and the URL default to null.
 */
namespace Priderel.PatientPortal.ServiceModels.GenericContent
{
    public class Image : BaseContent
    {
        public string Path { get; set; }
        public string AltText { get; set; }
        public int? MaxHeight { get; set; }
        public int? MaxWidth { get; set; }
        public string URL { get; set; }

        public Image(string path, string altText, int? maxHeight = null, int? maxWidth = null, string url = null) : base(ContentType.Image)
        {
            Path = path;
            AltText = altText;
            MaxHeight = maxHeight;
            MaxWidth = maxWidth;
            URL = url;
        }
    }
}
