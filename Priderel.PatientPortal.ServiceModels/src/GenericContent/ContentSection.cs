/*
 * A titled section of BaseContent items with an optional footer, a Style, and a flag for whether
 * it starts collapsed.
 */
namespace Priderel.PatientPortal.ServiceModels.GenericContent
{
    using System;
    using System.Collections.Generic;

    public class ContentSection
    {
        public ContentSection()
        {
        }

        public ContentSection(string title, List<BaseContent> content, bool collapsedOnLoad, List<BaseContent> footer = null, Style style = Style.None)
        {
            // The full constructor gives each section a new random id, while the parameterless one
            // leaves SectionId as Guid.Empty. Footer defaults to null and Style defaults to None.
            SectionId = Guid.NewGuid();
            Title = title;
            Content = content;
            CollapsedOnLoad = collapsedOnLoad;
            Footer = footer;
            Style = style;
        }

        public Guid SectionId { get; set; }

        public string Title { get; set; }

        public List<BaseContent> Content { get; set; }

        public List<BaseContent> Footer { get; set; }

        public Style Style { get; set; }

        public bool CollapsedOnLoad { get; set; }        
    }
}
