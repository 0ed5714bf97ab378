using System;

namespace Priderel.PatientPortal.ServiceModels.Glossary
{
    public class GlossaryTermModel
    {
        public GlossaryTermModel()
        {
        }

        public Guid TermId { get; set; }

        public string Title { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// Will be used only if the content of another language is not available i.e. content in French not available therefore rendering the english version.
        /// The UI should always check if a translation is null and render this content instead
        /// </summary>
        public GlossaryTermModel OriginalEnglishTerm { get; set; }
    }
}
