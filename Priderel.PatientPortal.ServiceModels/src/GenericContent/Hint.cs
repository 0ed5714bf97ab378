/*
 * A content item with a title and text, tagged ContentType.Hint through the base constructor.
 */
namespace Priderel.PatientPortal.ServiceModels.GenericContent
{
    public class Hint : BaseContent
    {
        public string Title { get; set; }

        public string Text { get; set; }

        public Hint(string title, string text) : base(ContentType.Hint)
        {
            Title = title;
            Text = text;
        }
    }
}
