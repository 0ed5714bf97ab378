/*
 * A glossary with its id and its terms; Terms stays null until it is set.
 */
using System;
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.Glossary
{
    public class GlossaryModel
    {
        public GlossaryModel()
        {
        }

        public Guid GlossaryId { get; set; }

        public List<GlossaryTermModel> Terms { get; set; }
    }
}
