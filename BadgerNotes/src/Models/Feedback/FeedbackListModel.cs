/*
 * List row for a questionnaire. The title and type come from the questionnaire, while the Id and
 * the separator flag are passed in separately. The type is resolved through
 * GetQuestionnairetypeEnum, and entityId is used as the row's Id.
 */
using System;
using Priderel.PatientPortal.ServiceModels.Questionnaire;
using static Priderel.PatientPortal.ServiceModels.Questionnaire.QuestionnaireHelpers;

namespace BadgerNotes.Models.Feedback
{
    public class FeedbackListModel
    {
        public FeedbackListModel(Priderel.PatientPortal.ServiceModels.Questionnaire.Questionnaire questionnaire, Guid entityId, bool hasCellSeparator)
        {
            Id = entityId;
            Title = questionnaire.QuestionnaireName;
            QuestionnaireType = questionnaire.GetQuestionnairetypeEnum();
            HasCellSeparator = hasCellSeparator;
        }

        public Guid Id { get; set; }
        public string Title { get; set; }
        public QuestionnaireType QuestionnaireType { get; set; }
        public bool HasCellSeparator { get; set; }
    }
}
