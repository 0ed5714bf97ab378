/*
 * A response holding a list of glossaries, which stays null until assigned.
 */
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.Glossary
{
    public class GlossaryTermsResponseModel
    {
        public GlossaryTermsResponseModel()
        {
        }

        public List<GlossaryModel> Glossaries { get; set; }
    }
}
