/*
 * Wraps a list of questionnaires, which stays null until assigned.
 */
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.Questionnaire
{
    public class AvailableQuestionnaires
    {
        public List<Questionnaire> Questionnaires { get; set; }
    }
}
