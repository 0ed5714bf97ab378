/*
 * Response wrapper carrying one questionnaire container, which is null until assigned.
 */
namespace Priderel.PatientPortal.ServiceModels.Questionnaire
{
    public class QuestionnaireResponseModel
    {
        public QuestionnaireContainer Container { get; set; }
    }
}
