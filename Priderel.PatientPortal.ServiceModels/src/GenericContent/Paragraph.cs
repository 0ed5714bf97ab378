/*
 * A content item tagged ContentType.Paragraph that holds a single text.
 */
namespace Priderel.PatientPortal.ServiceModels.GenericContent
{
    public class Paragraph : BaseContent
    {
        public string Text { get; set; }

        public Paragraph(string text) : base(ContentType.Paragraph)
        {
            Text = text;
        }
    }
}
