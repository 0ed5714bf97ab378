/*
 * A content item tagged ContentType.Subheader that holds a single text.
 */
namespace Priderel.PatientPortal.ServiceModels.GenericContent
{
    public class Subheader : BaseContent
    {
        public string Text { get; set; }

        public Subheader(string text) : base(ContentType.Subheader)
        {
            Text = text;
        }
    }
}
