/*
 * Contexts for logged events, mostly screens and reports viewed. StringEnumConverter makes
 * Json.NET write each value by name, so renaming a member changes the serialized text while
 * renumbering does not. Unknown, at zero, is the default.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Priderel.PatientPortal.ServiceModels.Log.Events
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum EventContext
    {
        Unknown = 0,
        MaternityReportViewed = 1, 
        BabyDiaryReportViewed = 2,
        MotherTimelineEntryViewed = 3,
        BabyTimelineEntryViewed = 4,
        MotherUnbookedCarePlanTabViewed = 5,
        MotherBookedCarePlanTabViewed = 6,
        BabyTimelineTabViewed = 7,
        ConversationsTabViewed = 8,
        AntenatalConversationViewed = 9,
        BirthPlanConversationViewed = 10,
        PostnatalConversationViewed = 11,
        EditProfileViewed = 12,
        NotificationSettingViewed = 13,

        /// <summary>
        /// not used for events primarily, more-so used for page analytics
        /// </summary>
        BabyCareRecordReportViewed = 14,
    }
}
