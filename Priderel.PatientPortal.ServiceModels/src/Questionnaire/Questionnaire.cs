/*
 * Describes one questionnaire by its type string, name, availability and submission state.
 * QuestionnaireContainer pairs it with an entity id and a data item group view model. The type
 * string is parsed into the QuestionnaireHelpers enum only when asked.
 */
using System;
using Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup;
using static Priderel.PatientPortal.ServiceModels.Questionnaire.QuestionnaireHelpers;

namespace Priderel.PatientPortal.ServiceModels.Questionnaire
{
    public class Questionnaire
    {
        public Questionnaire()
        {
            
        }

        public Questionnaire(string questionnaireType, string questionnaireName, bool isAvailable, bool hasBeenSubmitted)
        {
            QuestionnaireType = questionnaireType;
            QuestionnaireName = questionnaireName;
            IsAvailable = isAvailable;
            HasBeenSubmitted = hasBeenSubmitted;
        }

        public string QuestionnaireType { get; set; }
        public string QuestionnaireName { get; set; }

        public bool IsAvailable { get; set; }

        //Has the patient submitted a completed version of it
        public bool HasBeenSubmitted { get; set; }

        /// <summary>
        /// Available and not submitted gives true. Every other combination of the two flags gives
        /// false.
        /// </summary>
        public bool IsEditable()
        {
            return IsAvailable && !HasBeenSubmitted;
        }

        public QuestionnaireHelpers.QuestionnaireType GetQuestionnairetypeEnum()
        {
            // The TryParse result is not checked. An unknown or null string therefore yields the
            // enum's zero value instead of an error. This overload matches names case-sensitively,
            // and it also accepts numeric strings.
            Enum.TryParse<QuestionnaireHelpers.QuestionnaireType>(QuestionnaireType, out QuestionnaireHelpers.QuestionnaireType questionnaireEnum);
            return questionnaireEnum;
        }

    }



    public class QuestionnaireContainer
    {
        public Questionnaire Questionnaire { get; set; }
        public Guid EntityId { get; set; }
        public DataItemGroupViewModel DIGViewModel { get; set; }
    }
}
