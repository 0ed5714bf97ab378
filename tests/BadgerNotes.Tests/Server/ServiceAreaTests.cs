/*
 * Runs each app service against the portal server that the shared fixture hosts. Each test signs
 * in, resolves the real service with f.Get and calls it. It then checks the result against
 * expected values or against the fixture's server State, which it reads under a lock. Areas that
 * write are checked twice: once by reading back through the service and once by looking at State.
 * Some tests put back what they change, such as the profile and record visibility, because every
 * test in the collection shares one fixture and its seeded data.
 */
using System.Text;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Services;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using Microsoft.Maui.Networking;
using PortalServer;
using Priderel.PatientPortal.ServiceModels.CareRecord.ManageCareRecords;
using Priderel.PatientPortal.ServiceModels.Core;
using Priderel.PatientPortal.ServiceModels.Diary;
using Priderel.PatientPortal.ServiceModels.FriendsAndFamily;
using Priderel.PatientPortal.ServiceModels.Leaflets;
using Priderel.PatientPortal.ServiceModels.Log;
using Priderel.PatientPortal.ServiceModels.Membership;
using Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup;
using Priderel.PatientPortal.ServiceModels.PregnancyPlanner;
using Priderel.PatientPortal.ServiceModels.SupportConversation;
using Priderel.PatientPortal.ServiceModels.Timeline;
using ReferenceLibraryXPlatform;
using static BadgerNotes.Tests.Server.PortalFixture;

namespace BadgerNotes.Tests.Server;

/// <summary>One test per area: the app's own service reads the seeded data and, where the area writes, writes it back.</summary>
[Collection(PortalCollection.Name)]
public class ServiceAreaTests(PortalFixture f)
{
    /// <summary>
    /// Id of the seeded leaflet library. Later tests check that the leaflet group's
    /// PrimaryLibraryId, the reference library titled "Pregnancy leaflets" and the preferences'
    /// leaflet list all point to this same id.
    /// </summary>
    private static readonly Guid PregnancyLeaflets = new("aaaaaaaa-aaaa-aaaa-aaaa-aaaaaaaaaaa1");

    /// <summary>
    /// Runs the read delegate while holding the lock on the fixture's State and returns its result.
    /// SessionTests takes the same lock before it clears sessions. Callers that return collections
    /// call ToList inside the delegate, so the list is copied before the lock is released and is
    /// not read afterwards.
    /// </summary>
    private T Server<T>(Func<State, T> read)
    {
        lock (f.State) return read(f.State);
    }

    /// <summary>
    /// Finds a form field by id by walking every group's Kids, keeping only MaternityDIGLine
    /// entries and flattening their line items. Single throws if the id is missing or appears
    /// twice, so a changed form fails the test at this point.
    /// </summary>
    private static MaternityDIGLineItemBase Item(DataItemGroupViewModel dig, string id) =>
        dig.Groups.SelectMany(g => g.Kids).OfType<MaternityDIGLine>().SelectMany(l => l.LineItems).Single(i => i.Id == id);

    /// <summary>
    /// Flattens the tree depth first with each parent ahead of its children, and treats null Items
    /// as empty. For example, A with children B and C, where B has child D, gives A, B, D, C.
    /// </summary>
    private static IEnumerable<LeafletItem> Flatten(IEnumerable<LeafletItem> items) => items.SelectMany(i => Flatten(i.Items ?? []).Prepend(i));

    [Fact]
    public async Task MembershipStoresTheRolesUpdatesTheProfileAndHidesOnlyAClosedRecord()
    {
        // Signing in selects the open pregnancy as the current entity.
        Assert.Equal(Pregnancy, (await f.SignInAsync()).SelectedEntityId);
        var membership = f.Get<IMembershipService>();
        // Both sides are sorted, so the check ignores the order in which the roles come back.
        Assert.Equal(new[] { OldPregnancy, Pregnancy, BabyDiary }.Order(), (await membership.UpdateAndGetUserRolesAsync(Ct)).Select(r => r.EntityId).Order());
        Assert.Equal(CareRecordType.BabyDiary, await membership.GetRoleEntityTypeAsync(BabyDiary));
        Assert.True(await membership.IsOpenPregnancy(Pregnancy));
        Assert.False(await membership.IsOpenPregnancy(OldPregnancy));

        var me = (await membership.GetCurrentUserAsync(Ct))!;
        // The arguments are positional and in the same order as the restore call below. The third
        // flag, false, is the appointment reminder push opt-in that the next assertion reads.
        Assert.True(await membership.UpdateCurrentUserAsync(me.Forename, me.Surname, me.EmailAddress, "07700 900123", true, true, false, true, true));
        var updated = (await membership.GetCurrentUserAsync(Ct))!;
        Assert.Equal(("07700 900123", false), (updated.MobilePhone, updated.MatNotesAppointmentReminderPushNotificationOptIn));
        // Writes the original values back so later tests in the shared fixture see the seeded
        // profile.
        Assert.True(await membership.UpdateCurrentUserAsync(me.Forename, me.Surname, me.EmailAddress, me.MobilePhone, me.MatNotesSmsOptIn, me.MatNotesAppointmentReminderEmailOptIn,
            me.MatNotesAppointmentReminderPushNotificationOptIn, me.MatNotesMaternityCarePushNotificationOptIn, me.ConsentGivenToBeContacted));

        // An open pregnancy cannot be hidden, while the closed OldPregnancy can. It is unhidden at
        // the end to restore the seeded visibility.
        Assert.Equal(ManageCareRecordsResult.EntityNotClosedFailure, await membership.ManageCareRecordsUpdateVisibilityAsync(Pregnancy, true, Ct));
        Assert.Equal(ManageCareRecordsResult.Success, await membership.ManageCareRecordsUpdateVisibilityAsync(OldPregnancy, true, Ct));
        Assert.DoesNotContain(OldPregnancy, (await membership.UpdateAndGetVisibleUserRolesAsync(Ct)).Select(r => r.EntityId));
        Assert.Equal(ManageCareRecordsResult.Success, await membership.ManageCareRecordsUpdateVisibilityAsync(OldPregnancy, false, Ct));
    }

    [Fact]
    public async Task FriendsAndFamilyListsInvitesAndUsersAndANewInviteIsFoundByTheInvitee()
    {
        await f.SignInAsync();
        var membership = f.Get<IMembershipService>();
        var signUp = f.Get<ISignUpService>();
        var family = (await membership.GetFriendsAndFamilyAsync(Ct))!;
        Assert.Contains(family.Invites, i => i.Email == "tom.doe@example.test");
        Assert.Contains(family.Users, u => u.Email == "mary.doe@example.test" && u.HasDiaryAccess && !u.HasReportAccess);
        // The seeded invitee can sign up with the second value from her invite. The new invite
        // below pairs "green kite" with Sam in the same way.
        Assert.True((await signUp.SignUpAsync("tom.doe@example.test", "blue kite", Ct)).Success);

        // Looks up the role id by its name in the roles that come back with the family list.
        // Single fails if that name is missing or duplicated.
        var friendReport = family.Roles.Single(r => r.Name == "FriendReport").RoleId;
        Assert.True(await membership.InviteFriendsAndFamilyAsync(new FriendsAndFamilyInvitationDetails("Sam", "Doe", "sam.doe@example.test", "07700 900004", "green kite", [new EntityRoleSimple(BabyDiary, friendReport)]), Ct));
        var sam = (await membership.GetFriendsAndFamilyAsync(Ct))!.Invites.Single(i => i.Email == "sam.doe@example.test");
        var found = await signUp.SignUpAsync("sam.doe@example.test", "green kite", Ct);
        // Signing up finds the invite just created, and it reports no existing account for Sam.
        Assert.Equal((sam.Id, false), (found.Value.InviteId, found.Value.UserHasAccount));
        Assert.True(await membership.CancelInviteAsync(sam.Id, Ct));
        // After the invite is cancelled, the same email and second value no longer sign up.
        Assert.False((await signUp.SignUpAsync("sam.doe@example.test", "green kite", Ct)).Success);
    }

    [Fact]
    public async Task TheTimelineOverviewsDiaryImagesAndAppointmentsAreReadAndTheDiaryAndAnImageWritten()
    {
        await f.SignInAsync();
        var timeline = f.Get<ITimelineService>();
        var planner = f.Get<IPregnancyPlannerService>();
        // The offline timeline read below returns what this download stored, so the download has
        // to run first.
        await timeline.DownloadTimelineAsync(Pregnancy, Pregnancy, TimelineType.PregPlanner, Ct);
        Assert.Equal(13, (await timeline.GetOfflineTimelineAsync(Pregnancy)).TimelineEntries.Count);
        Assert.Equal(20, (await planner.GetSingleOverviewAsync(Pregnancy, 20, Ct)).EntryNumberKey);
        Assert.Equal("Felt the first flutters this week.", (await planner.GetDiaryEntryModelAsync(Pregnancy, 16, Ct)).DiaryEntry);
        Assert.True(await planner.UpsertDiaryEntryAsync(new DiaryEntryModel(Pregnancy, 19, "Bought a cot.", null), Ct));
        // Checks the upsert directly in the server's records, not only through the app.
        Assert.Equal("Bought a cot.", Server(s => s.Records[Pregnancy].DiaryEntries.Single(d => d.EntryNumberKey == 19).DiaryEntry));

        // Arbitrary bytes, compared byte for byte after the upload and download round trip.
        byte[] picture = [0x89, 0x50, 0x4E, 0x47, 19];
        Assert.True(await timeline.UpdateImageAsync(Pregnancy, Pregnancy, 19, picture, TimelineType.PregPlanner, Ct));
        Assert.Equal(picture, (await timeline.DownloadTimelineImageAsync(Pregnancy, Pregnancy, 19, TimelineType.PregPlanner, null, true, Ct)).ImageData);

        var appointments = f.Get<IAppointmentService>();
        var upcoming = (await appointments.GetUpcomingAppointmentsAsync(Pregnancy, Ct))!.Container.Appointments;
        Assert.Equal(3, upcoming.Count);
        // Passes only if every appointment is in the future and the list already equals itself
        // sorted by DatetimeUtc, meaning it is in ascending time order.
        Assert.True(upcoming.All(a => a.DatetimeUtc > DateTime.UtcNow) && upcoming.SequenceEqual(upcoming.OrderBy(a => a.DatetimeUtc)));
        // Fetches the second appointment by its NoteSessionID. Assert.Single requires exactly one
        // appointment in the reply.
        Assert.Equal(upcoming[1].NoteSessionID, Assert.Single((await appointments.GetAppointmentAsync(Pregnancy, upcoming[1].NoteSessionID!.Value, Ct))!.Container.Appointments).NoteSessionID);
    }

    [Fact]
    public async Task TheBabyItsTimelineAndOverviewAndTheBabyDiaryWithItsPicturesAreRead()
    {
        await f.SignInAsync();
        var babies = f.Get<IBabyService>();
        // OldPregnancy has exactly one baby. The timeline is downloaded under OldPregnancy and
        // Baby but read offline by Baby alone.
        var alfie = Assert.Single((await babies.GetPregnancyBabiesAsync(OldPregnancy, Ct))!.Babies);
        Assert.Equal(("Alfie", Baby, BabyDiary), (alfie.BabyFirstname, alfie.BabyEntityId, alfie.BabyDiaryEntityId));
        var timeline = f.Get<ITimelineService>();
        await timeline.DownloadTimelineAsync(OldPregnancy, Baby, TimelineType.Baby, Ct);
        Assert.Equal(3, (await timeline.GetOfflineTimelineAsync(Baby)).TimelineEntries.Count);
        Assert.Equal(1, (await babies.GetSingleOverviewAsync(OldPregnancy, Baby, 1, Ct))!.EntryNumberKey);

        var diary = f.Get<IBabyDiaryService>();
        await diary.DownloadDiaryAsync(OldPregnancy, Baby, Ct);
        // Takes the server's first diary day and asks for a window one hour either side of it.
        // Assert.Single then requires exactly one entry in that window.
        var day = Server(s => s.Records[BabyDiary].Diary!.DiaryDays[0].Day);
        var entry = Assert.Single((await diary.GetOfflineDiaryForDayAsync(OldPregnancy, Baby, day.AddHours(-1), day.AddHours(1), Ct))!.Entries);
        Assert.Equal("First cuddle", entry.Title);

        var imageId = entry.Images[0].Id;
        // Clears this record's cached image folder first, so the bytes compared below come from
        // this run's call. The folder is deleted again at the end.
        var cached = Path.Combine(Path.GetTempPath(), "CachedImages", "BabyDiary", BabyDiary.ToString());
        if (Directory.Exists(cached)) Directory.Delete(cached, true);
        var path = await diary.GetBabyDiaryImage(BabyDiary, imageId, NoteImageType.FullSize, Ct);
        // The returned path is relative to the temp folder, so it is joined to GetTempPath before
        // the file is read.
        Assert.Equal(Server(s => s.Files[imageId].Bytes), File.ReadAllBytes(Path.Combine(Path.GetTempPath(), path!)));
        Directory.Delete(cached, true);
    }

    [Fact]
    public async Task ReportsAreListedAndDownloadedAndTheRendererCssIsKeptOffline()
    {
        await f.SignInAsync();
        var reports = f.Get<IReportService>();
        // The comparison is order sensitive: the report types must come back as "10" and then
        // "21".
        Assert.Equal(["10", "21"], (await reports.UpdateAllReportsAsync(Pregnancy, true, true, Ct)).Select(t => t.ReportTypeId));
        var scanQuery = new Guid("dddddddd-dddd-dddd-dddd-ddddddddddd1");
        var scan = await reports.DownloadReportAsync(true, Pregnancy, "21", scanQuery, true, Ct);
        Assert.Equal(Server(s => s.Records[Pregnancy].Reports.Single(r => r.ReportQueryId == scanQuery).HtmlContent), scan!.HtmlContent);
        // The downloaded report is also stored offline under its type.
        Assert.Contains(scan.HtmlContent, (await reports.GetOfflineReportsForReportTypeAsync("21", Pregnancy)).Select(report => report.HtmlContent));

        await reports.DownloadReportRendererCssAsync(Pregnancy, Ct);
        var css = await f.Get<IFileService>().GetOfflineFileAsync(ReportService.ReportRendererCssOfflineFileKeyAppOverride);
        // The offline file bytes are decoded as UTF-8 and must match the server's CSS string
        // exactly.
        Assert.Equal(Server(s => s.ReportCss), Encoding.UTF8.GetString(css.Bytes));
    }

    [Fact]
    public async Task LeafletGroupsItemsInALanguageLanguagesSearchAndTheReferenceLibraryAreRead()
    {
        await f.SignInAsync();
        var leaflets = f.Get<ILeafletService>();
        // Exactly one group exists for the pregnancy under MaternityNotes.
        var group = Assert.Single(await leaflets.GetKnibbletGroupsAsync(Pregnancy, NetworkAccess.Internet, Ct, CareRecordType.MaternityNotes));
        Assert.Equal(PregnancyLeaflets, group.PrimaryLibraryId);
        // The Polish listing holds both a Polish title and an English one.
        var polish = Flatten(await leaflets.GetLeafletItemsAsync(PregnancyLeaflets, Pregnancy, "pol", "", Ct)).Select(i => i.Title).ToList();
        Assert.Contains("Zdrowe odżywianie w ciąży", polish);
        Assert.Contains("Folic acid and vitamin D", polish);
        Assert.Equal(["eng", "pol"], (await leaflets.GetLeafletLibraryLanguagesAsync(PregnancyLeaflets, Pregnancy, Ct)).Order());
        // Only items with a Detail are kept, so grouping items without one drop out. The "folic"
        // search must leave exactly one leaflet.
        Assert.Equal(["Folic acid and vitamin D"], Flatten(await leaflets.GetLeafletItemsAsync(PregnancyLeaflets, Pregnancy, "eng", "folic", Ct)).Where(i => i.Detail != null).Select(i => i.Title));

        var library = f.Get<IReferenceLibraryControllerService>();
        Assert.Equal("Pregnancy leaflets", (await library.GetLibraryAsync(PregnancyLeaflets)).Title);
        var search = await library.SearchServerAsync(new KnibbletSearchParams { QueryString = "folic" });
        Assert.True(search.SearchSucceeded);
        Assert.Contains(search.Knibblets, k => k.Title == "Folic acid and vitamin D");
    }

    [Fact]
    public async Task MessagesAreReadAndMarkedReadAndTheOpenConversationIsRepliedTo()
    {
        await f.SignInAsync();
        var inbox = f.Get<IMessageInboxService>();
        // forceRefresh makes the inbox come from the server. Single below requires exactly one
        // unread message.
        var messages = (await inbox.GetMessageInbox(Pregnancy, Ct, forceRefresh: true)).Inbox;
        Assert.Equal(3, messages.Count);
        var unread = messages.Single(m => !m.IsRead);
        // The flag is set on the local message before it is passed to MarkAsRead. The server
        // record is then checked, and the unread count is refreshed and must be zero.
        unread.IsRead = true;
        Assert.True(await inbox.MarkAsRead(Pregnancy, unread, Ct));
        Assert.True(Server(s => s.Records[Pregnancy].Messages.Single(m => m.Id == unread.Id).IsRead));
        Assert.Equal(0, await inbox.GetUnreadMessageCount(Pregnancy, Ct, forceRefresh: true));

        var conversations = f.Get<IConversationService>();
        Assert.Equal(2, (await conversations.GetSupportConversationListAsync(Pregnancy, SupportConversationType.Antenatal, Ct)).SupportConversations.Count);
        // Passing null as the key fetches the open conversation, which must be editable.
        var open = await conversations.GetSupportConversationAsync(Pregnancy, SupportConversationType.Antenatal, null, Ct);
        Assert.True(open.IsEditable);
        Item(open.DIGViewModel, "Message").StoredStringWorking = "Thank you, I will keep swimming.";
        Assert.True(await conversations.SetSupportConversation(Pregnancy, open));
        // The saved reply is fetched again by the conversation's NoteCreatedOnLocalUrlSafe key.
        var saved = await conversations.GetSupportConversationAsync(Pregnancy, SupportConversationType.Antenatal, open.NoteCreatedOnLocalUrlSafe, Ct);
        Assert.Equal("Thank you, I will keep swimming.", Item(saved.DIGViewModel, "Message").StoredStringWorking);
    }

    [Fact]
    public async Task HealthRecordingsAreListedAndNewReadingsSavedWithTheServersAssessment()
    {
        await f.SignInAsync();
        var health = f.Get<IHealthRecordingService>();
        // The count is taken first so the later check is relative and does not depend on how many
        // recordings earlier runs left.
        var count = (await health.GetHypertensiveRecordingListAsync(Pregnancy, Ct)).Recordings.Count;
        // Passing null as the key returns a blank reading to fill in. Saving 150 over 95 comes
        // back successful with a Warn severity from the server.
        var reading = await health.GetHypertensiveRecordingAsync(Pregnancy, null, Ct);
        Item(reading.DIGViewModel, "SystolicBP").StoredStringWorking = "150";
        Item(reading.DIGViewModel, "DiastolicBP").StoredStringWorking = "95";
        var saved = await health.SetHypertensiveRecordingAsync(Pregnancy, reading, Ct);
        Assert.Equal((true, Severity.Warn), (saved.Success, saved.Severity));
        Assert.Equal(count + 1, (await health.GetHypertensiveRecordingListAsync(Pregnancy, Ct)).Recordings.Count);
        Assert.NotNull((await health.GetPulseOximetryRecordingListAsync(Pregnancy, Ct)).Recordings);

        var appointment = (await f.Get<IAppointmentService>().GetUpcomingAppointmentsAsync(Pregnancy, Ct))!.Container.Appointments[0];
        // The urinalysis form is keyed by the first upcoming appointment's DatetimeUtcUrlSafe.
        // After saving, the server holds a record at that appointment's time.
        var urinalysis = await health.GetBloodPressureUrinalysisRecordingAsync(Pregnancy, appointment.DatetimeUtcUrlSafe, Ct);
        Assert.True(await health.SetBloodPressureUrinalysisRecordingAsync(Pregnancy, urinalysis, Ct));
        Assert.Contains(appointment.DatetimeUtc, Server(s => s.Records[Pregnancy].BpUrinalysis.Select(b => b.AppointmentDateTimeUTC).ToList()));
    }

    [Fact]
    public async Task ContactsTheSupportTeamAndPreferencesAreKeptOfflineAndTheQuestionnaireIsAnswered()
    {
        await f.SignInAsync();
        var contacts = await f.Get<IHospitalContactsService>().GetHospitalContactsAsync(Pregnancy, false, Ct);
        Assert.Contains(contacts.ContactNumbers, c => c.TelephoneNumbers == "01632 960002");
        Assert.Equal("Priya", (await f.Get<ISupportTeamService>().GetSupportTeamAsync(Pregnancy, true, Ct)).NamedConsultant.Forename);
        var preferences = await f.Get<IPreferencesService>().GetMaternityPreferencesAsync(Pregnancy, Ct, forceRefresh: true);
        // The care location's leaflet libraries are exactly the seeded one.
        Assert.Equal([PregnancyLeaflets], preferences.CareLocationPreferences.LeafletReferenceLibraryIds);

        var questionnaires = f.Get<IQuestionnaireService>();
        // Exactly one questionnaire is available. After its Rating field is answered and saved,
        // the same questionnaire reports HasBeenSubmitted.
        var available = (await questionnaires.CheckAvailableQuestionnairesAsync(Pregnancy, Ct)).Questionnaires.Single(q => q.IsAvailable);
        var details = await questionnaires.GetQuestionnaireDetailsAsync(Pregnancy, available.GetQuestionnairetypeEnum(), Ct);
        Item(details.Container.DIGViewModel, "Rating").StoredStringWorking = "Good";
        Assert.True(await questionnaires.UpdateQuestionnaireAntenatalCareDetailsAsync(Pregnancy, details));
        Assert.True((await questionnaires.CheckAvailableQuestionnairesAsync(Pregnancy, Ct)).Questionnaires.Single(q => q.IsAvailable).HasBeenSubmitted);
    }

    [Fact]
    public async Task AppVersionInitPrivacyNoticePushRegistrationAndQueuedLogsReachTheServer()
    {
        await f.SignInAsync();
        var app = f.Get<IAppInstanceService>();
        Assert.False(await app.ForceUpgradeRequired());
        Assert.NotNull(await app.GetAppInitModelAsync());
        var notice = await f.Get<IPrivacyService>().GetPrivacyNotice(Ct);
        Assert.Equal("Who we are", notice[0].Title);
        Assert.NotEmpty(notice[0].Content);

        // The handle has to be set on the app instance before RegisterAsync. The server then
        // records it with the "fcm" platform, the entity and Jane's id.
        app.PushNotificationDeviceHandleId = "fcm-device-token";
        await f.Get<ISharedPushNotificationService>().RegisterAsync(Pregnancy, Ct);
        Assert.Contains(Server(s => s.PushRegistrations.ToList()), r => (r.Handle, r.Platform, r.EntityId, r.UserId) == ("fcm-device-token", "fcm", Pregnancy, JaneId));

        var logs = f.Get<ILogService>();
        // With syncLogs false the activity is not sent at once. After UploadLogsAsync, both logs
        // are on the server and a batch of up to 50 queued activities is empty.
        await logs.LogActivityAsync(ActivityType.ViewLoad, "server tests", syncLogs: false);
        await logs.LogExceptionAsync("server tests failure", new InvalidOperationException("boom"));
        await logs.UploadLogsAsync(Pregnancy);
        Assert.Contains(Server(s => s.ActivityLogs.ToList()), l => l.Metadata == "server tests" && l.UserId == JaneId && l.EntityId == Pregnancy);
        Assert.Contains(Server(s => s.ExceptionLogs.ToList()), l => l.Description == "server tests failure");
        Assert.Empty(await f.Get<IOfflineLogRepository>().GetNextActivityBatchAsync(50));
    }
}
