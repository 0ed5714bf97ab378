/*
 * Nests the questionnaire enum in a static class, so callers write
 * QuestionnaireHelpers.QuestionnaireType.
 */
namespace Priderel.PatientPortal.ServiceModels.Questionnaire
{
    public static class QuestionnaireHelpers
    {
        public enum QuestionnaireType
        {
            AntentalCare = 0,
            PostnatalBirthCare = 1,
            PostnatalCommunityCare = 2,
            PostnatalWardCare = 3
        }
    }
}
