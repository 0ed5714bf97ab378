namespace Priderel.PatientPortal.ServiceModels.GenericContent
{
    /// <summary>
    /// A block of a content section; ContentType tells clients which kind of block it is.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(BaseContentConverter))]
    public abstract class BaseContent
    {
        public ContentType ContentType { get; set; }

        protected BaseContent(ContentType contentType)
        {
            ContentType = contentType;
        }
    }
}
