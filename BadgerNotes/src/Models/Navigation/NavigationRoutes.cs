/*
 * Gathers navigation routes as string constants so each page is named in one place. Nearly every
 * value comes from nameof, which yields the simple identifier name, so a route string equals its
 * constant's name. The two exceptions are AddOrViewRecording and AddRecordingToAppointment, whose
 * literals differ from their names. Values starting with "/" are absolute paths: segments joined
 * by "/" that describe a whole page stack from the root. The bare names further down carry no
 * slash.
 */
namespace BadgerNotes.Models.Navigation;

public static class NavigationRoutes
{
    /// <summary>
    /// These evaluate to "NavigationPage" and "AppFlyoutPage" and are used as the wrapper segment
    /// at the front of the absolute paths below.
    /// </summary>
    public const string NavAppNavigationPage = nameof(NavigationPage);
    public const string NavAppFlyoutPage = nameof(AppFlyoutPage);

    /// <summary>
    /// The launch path is a single segment with no wrapper, giving "/LaunchPage".
    /// </summary>
    public const string NavAbsolutePathAppLaunchPage = "/" + nameof(LaunchPage);
    public const string NavAbsolutePathLoginPage = $"/{NavAppNavigationPage}/{nameof(LoginPage)}";
    public const string NavAbsolutePathWelcomePage = $"/{NavAppNavigationPage}/{nameof(WelcomePage)}";
    /// <summary>
    /// Worked value: "/AppFlyoutPage/NavigationPage/MainTabsPage", three segments in which the
    /// navigation wrapper sits inside the flyout and holds the main tabs.
    /// </summary>
    public const string NavAbsolutePathFlyoutHome = $"/{NavAppFlyoutPage}/{nameof(NavigationPage)}/{nameof(MainTabsPage)}";
    /// <summary>
    /// The three onboarding paths share the "/NavigationPage/WelcomePage" prefix, so this one is
    /// "/NavigationPage/WelcomePage/VerifyNumberPage", with WelcomePage beneath the last page.
    /// </summary>
    public const string NavAbsolutePathVerifyNumberPage = $"/{NavAppNavigationPage}/{nameof(WelcomePage)}/{nameof(VerifyNumberPage)}";
    public const string NavAbsolutePathCreatePasswordPage = $"/{NavAppNavigationPage}/{nameof(WelcomePage)}/{nameof(CreatePasswordPage)}";
    public const string NavAbsolutePathCreatePinPage = $"/{NavAppNavigationPage}/{nameof(WelcomePage)}/{nameof(CreatePinPage)}";
    /// <summary>
    /// These paths are single segments, for example "/EnterPinPage", naming the page alone with no
    /// wrapper segment ahead of it.
    /// </summary>
    public const string NavAbsolutePathEnterPinPage = $"/{nameof(EnterPinPage)}";
    public const string NavAbsolutePathThemeChange = $"/{nameof(ThemeChangePage)}";
    public const string NavAbsolutePathUpgradeAppPage = $"/{nameof(UpgradeAppPage)}";
    /// <summary>
    /// Unlike the lines above, these three constant names drop "Path". NavAbsoluteNhsLoginPage
    /// takes nameof of the NhsLoginPage constant further down, so its value is "/NhsLoginPage".
    /// </summary>
    public const string NavAbsoluteNhsLoginPage = $"/{nameof(NhsLoginPage)}";
    public const string NavAbsoluteDemographicDriftCheckPage = $"/{nameof(DemographicDriftCheckPage)}";
    public const string NavAbsoluteNoDataPage = $"/{nameof(NoDataPage)}";

    /// <summary>
    /// Relative route names have no leading slash, and each equals its own identifier, so LoginPage
    /// is "LoginPage". Renaming any of these constants changes the route string too.
    /// </summary>
    public const string LoginPage = nameof(LoginPage);
    public const string VerifyNumberPage = nameof(VerifyNumberPage);
    public const string CreateAccountPage = nameof(CreateAccountPage);
    public const string MainTabsPage = nameof(MainTabsPage);
    public const string NoDataPage = nameof(NoDataPage);
    public const string NoSelectedCareRecordPage = nameof(NoSelectedCareRecordPage);
    public const string EnterPinPopup = nameof(EnterPinPopup);

    public const string ConversationModifyPage = nameof(ConversationModifyPage);

    public const string PdfViewerPage = nameof(PdfViewerPage);
    public const string AppointmentDetailPage = nameof(AppointmentDetailPage);
    public const string EventDetailPage = nameof(EventDetailPage);
    public const string FeedbackListPage = nameof(FeedbackListPage);
    public const string NutshellPage = nameof(NutshellPage);
    public const string FeedbackModifyPage = nameof(FeedbackModifyPage);
    public const string PreBookingModifyPage = nameof(PreBookingModifyPage);
    public const string ReportPage = nameof(ReportPage);
    public const string ReportsOfSameTypePage = nameof(ReportsOfSameTypePage);
    public const string RecommendedReadingPage = nameof(RecommendedReadingPage);
    public const string AddCareRecordPage = nameof(AddCareRecordPage);
    public const string DiaryPage = nameof(DiaryPage);
    public const string ExternalLinkPage = nameof(ExternalLinkPage);
    public const string PrivacyNoticePage = nameof(PrivacyNoticePage);
    /// <summary>
    /// The name and the value differ: AddOrViewRecording is "AddRecordingPage", so renaming this
    /// constant leaves the route unchanged, and searching for the route text will not find the
    /// constant's name.
    /// </summary>
    public const string AddOrViewRecording = "AddRecordingPage";
    public const string ProfilePage = nameof(ProfilePage);
    public const string FriendsAndFamilyPage = nameof(FriendsAndFamilyPage);
    public const string InviteUserPage = nameof(InviteUserPage);
    public const string ViewInvitePage = nameof(ViewInvitePage);
    public const string ViewRegisteredUserPage = nameof(ViewRegisteredUserPage);
    public const string SettingsPage = nameof(SettingsPage);
    public const string VideoPlayerPage = nameof(VideoPlayerPage);
    public const string ImagePage = nameof(ImagePage);
    public const string ChangePasswordPage = nameof(ChangePasswordPage);
    public const string CareTeamPage = nameof(CareTeamPage);
    public const string NotificationModifyPage = nameof(NotificationModifyPage);

    /// <summary>
    /// Like AddOrViewRecording, this is a literal, "AddUrinalysisAndBPRecordingPage", that does not
    /// follow the constant's name.
    /// </summary>
    public const string AddRecordingToAppointment = "AddUrinalysisAndBPRecordingPage";
    public const string ChangePinCodePage = nameof(ChangePinCodePage);
    public const string ForgotPinPage = nameof(ForgotPinPage);
    public const string LoginHelpPage = nameof(LoginHelpPage);
    public const string SettingsColorPage = nameof(SettingsColorPage);
    public const string ThemeChangePage = nameof(ThemeChangePage);
    public const string SystemTourPage = nameof(SystemTourPage);
    public const string MessageInboxPage = nameof(MessageInboxPage);
    public const string MessagePage = nameof(MessagePage);
    public const string HospitalContactsPage = nameof(HospitalContactsPage);
    public const string DeleteAccountPage = nameof(DeleteAccountPage);
    public const string NhsLoginPage = nameof(NhsLoginPage);
    public const string NhsLoginRegisterPage = nameof(NhsLoginRegisterPage);
    public const string NhsLoginRegisterHelpPage = nameof(NhsLoginRegisterHelpPage);
    public const string IdentityProviderSelectionPage = nameof(IdentityProviderSelectionPage);
    public const string TutorialVideoPage = nameof(TutorialVideoPage);
    public const string FinishAccountCreationPage = nameof(FinishAccountCreationPage);
    public const string NhsLoginErrorPage = nameof(NhsLoginErrorPage);
    public const string ComingSoonPage = nameof(ComingSoonPage);
    public const string NhsLoginChangeDetailsPage = nameof(NhsLoginChangeDetailsPage);
    public const string DemographicDriftCheckPage = nameof(DemographicDriftCheckPage);
    public const string MainTabsLoadingPage = nameof(MainTabsLoadingPage);

    public const string ManageCareRecordsPage = nameof(ManageCareRecordsPage);
    public const string SelectedCarePlanLoadingPage = nameof(SelectedCarePlanLoadingPage);
    public const string CareRecordSelectPopup = nameof(CareRecordSelectPopup);

    // This one is the odd one out, as its full name isn't a pop up
    // It was a design decision to have the "Record Upload" pop up accessed via this centralised method,
    // Which then pops up the relevant page, which could either be the correct modal page immediately
    // or if not logged in, the pop up is used ahead of the modal page
    public const string HealthRecordingPopup = nameof(HealthRecordingPopup);

    /// <summary>
    /// Popup routes are bare names just like pages; only the "Popup" suffix sets them apart.
    /// </summary>
    public const string AccountExistsPopup = nameof(AccountExistsPopup);
    public const string ForgotPinPopup = nameof(ForgotPinPopup);
    public const string GlossarySectionPopup = nameof(GlossarySectionPopup);
    public const string ConfirmGpLocationPopup = nameof(ConfirmGpLocationPopup);
    public const string LanguagePickerPopup = nameof(LanguagePickerPopup);
}
