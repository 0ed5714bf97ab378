/*
 * A list of ContentSection with a title.
 */
namespace Priderel.PatientPortal.ServiceModels.GenericContent
{
    using System.Collections.Generic;

    public class ContentSections : List<ContentSection>
    {
        public ContentSections()
        {  
        }

        /// <summary>
        /// Copies the given sections into this list; a null list makes the base constructor throw.
        /// </summary>
        public ContentSections(List<ContentSection> contentSections, string title = null) : base(contentSections)
        {
            Title = title;
        }

        public string Title { get; set; }
    }
}
