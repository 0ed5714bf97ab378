/*
 * Defines string constants named as navigation parameter keys, so code writing a parameter and
 * code reading it can share one member instead of retyping the literal. At lookup only the string
 * value counts, and several values differ from their member names, such as IsOpenPregnancy holding
 * openPregnancy. Casing is mixed across the class, so any case-sensitive lookup needs the exact
 * value. The members are const, so their values are copied into compiled code that reads them, and
 * other assemblies see a changed value only after rebuilding.
 */
namespace BadgerNotes.Models.Navigation;

/// <summary>
/// Class represents all the navigation parameters.
/// </summary>  
public static class NavigationParams
{
    /// <summary>
    /// The usual pattern is the member name with its first letter lowered, as noDataMessage for
    /// NoDataMessage.
    /// </summary>
    public const string NoDataMessage = "noDataMessage";

    public const string SelectedEntityId = "selectedEntityId";

    public const string BabyDiaryImages = "babyDiaryImages";

    public const string SelectedBabyEntityId = "selectedBabyEntityId";

    public const string SelectedBabyDiaryEntityId = "selectedBabyDiaryEntityId";

    public const string SelectedBabyDiaryImageId = "selectedBabyDiaryImageId";

    public const string SelectedBabyDiaryVideoId = "selectedBabyDiaryVideoId";

    public const string SelectedBabyDiaryVideoTimestamp = "selectedBabyDiaryVideoTimestamp";

    public const string SelectedAppointmentId = "selectedAppointmentId";

    public const string SelectedEventTypeMetadata = "selectedEventTypeMetadata";

    public const string SelectedEventTypeKey = "selectedEventTypeKey";

    public const string SelectedFriendsAndFamilyInvite = "selectedFriendsAndFamilyInvite";

    public const string SelectedFriendsAndFamilyRegisteredUser = "selectedFriendsAndFamilyRegisteredUser";

    public const string ShareVideo = "shareVideo";

    public const string UserId = "userId";
    public const string InviteId = "inviteId";
    public const string VerificationCode = "verificationCode";
    public const string IsFromLogin = "isFromLogin";
    public const string ConversationId = "conversationId";
    public const string IsPopup = "isPopup";
    public const string ConversationTitle = "conversationTitle";
    public const string CarePlanEntryNumber = "carePlanEntryNumber";
    public const string PdfUrl = "pdfUrl";
    public const string PdfTitle = "pdfTitle";
    public const string ViewTitle = "viewTitle";
    public const string ViewSubTitle = "viewSubTitle";
    public const string SelectedFeedbackId = "selectedFeedbackId";
    /// <summary>
    /// The value reportType drops the Id suffix that the member name carries.
    /// </summary>
    public const string ReportTypeId = "reportType";

    public const string ReportModel = "reportModel";

    /// <summary>
    /// The value reportName shares no prefix with the member name, so trace uses by member rather
    /// than by text search.
    /// </summary>
    public const string ReportOfTypeName = "reportName";
    public const string ReportRowId = "reportRowId";
    public const string IsFromCareRecordAdd = "isFromCareRecordAdd";
    public const string AllowPrivacyAccept = "allowPrivacyAccept";
    /// <summary>
    /// Inside this class the bare name TimelineType means this string, hiding the TimelineType type
    /// used by ITimelineEntryView, which would then need its namespace.
    /// </summary>
    public const string TimelineType = "timelineType";
    public const string TimelineDate = "timelineDate";

    public const string EventType = "eventType";
    public const string BloodPressureRecording = "bloodPressureRecording";
    public const string BloodPressureUrinalysisDateTime = "bloodPressureUrinalysisDateTime";
    public const string BloodPressureUrinalysisSubmitted = "bloodPressureUrinalysisSubmitted";
    public const string PulseOximetryRecording = "pulseOximetryRecording";

    public const string RecordingResponseSeverity = "recordingResponseSeverity";
    public const string RecordingResponseMessage = "recordingResponseMessagey";
    public const string IsFromRecordingPopup = "isFromRecordingPopup";
    public const string PrivacyAccepted = "privacyAccepted";
    public const string GpAccess = "gpAccess";
    public const string HelpAndFaq = "helpAndFaq";
    public const string SettingReviewId = "settingReviewId";
    public const string SelectedTheme = "selectedTheme";

    /// <summary>
    /// Within this class this constant hides the CareRecordType enum from
    /// BadgerNotes.Models.CareRecord, which then needs qualifying.
    /// </summary>
    public const string CareRecordType = "careRecordType";

    public const string IsOpenPregnancy = "openPregnancy";
    public const string GlossaryItemOriginalEnglishTermId = "glossaryItemOriginalEnglishTermId";
    public const string GlossaryItemId = "glossaryItemId";
    public const string IsNewLogin = "isNewLogin";
    public const string MinimumRequiredVersion = "minimumRequiredVersion";

    public const string SelectedMessage = "selectedMessage";
    public const string Email = "email";
    public const string SignUpCode = "signUpCode";

    /// <summary>
    /// Within this class this constant hides the NhsLoginError enum from BadgerNotes.Enums, which
    /// then needs qualifying.
    /// </summary>
    public const string NhsLoginError = "nhsLoginError";

    public const string IsFromIdentityProviderSelection = "isFromIdentityProviderSelection";
    public const string IsFromNhsLoginRegisterPage = "isFromNhsLoginRegisterPage";
    /// <summary>
    /// Same literal as SettingsKeys.RequiresReauthentication, yet the two are separate constants,
    /// so changing one leaves the other unchanged.
    /// </summary>
    public const string RequiresReauthentication = "RequiresReauthentication";
    /// <summary>
    /// From here to ResetNavigationStack most values equal their member names exactly, PascalCase
    /// included; HasBabyCareRecordReportsAccess is the camelCase exception.
    /// </summary>
    public const string NhsLoginChangeDetails = "NhsLoginChangeDetails";
    public const string NhsDemographicDriftDetails = "NhsDemographicDriftDetails";
    public const string NavigationRoute = "NavigationRoute";
    public const string IsEmailDrift = "IsEmailDrift";
    public const string HasBabyCareRecordReportsAccess = "hasBabyCareRecordReportsAccess";
    public const string IsFromRegistration = "IsFromRegistration";
    public const string PrimaryLibraryId = "PrimaryLibraryId";
    public const string ResetNavigationStack = "ResetNavigationStack";

    /// <summary>
    /// Casing returns to camelCase here, though TimelineEntryModel below is PascalCase while the
    /// page keys stay camelCase.
    /// </summary>
    public const string LanguageChangeHappened = "languageChangeHappened";

    /// <summary>
    /// Timeline entry model.
    /// </summary>
    public const string TimelineEntryModel = "TimelineEntryModel";

    /// <summary>
    /// Page refresh.
    /// </summary>
    public const string PageRefresh = "pageRefresh";

    /// <summary>
    /// Page redirect.
    /// </summary>
    public const string PageRedirect = "pageRedirect";

    /// <summary>
    /// Filter list.
    /// </summary>
    public const string PageFilterList = "pageFilterList";
}
