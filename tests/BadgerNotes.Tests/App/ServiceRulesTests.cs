/*
 * Exercises the app's services end to end against the shared DataStoreFixture database, with each
 * test class building a fresh AppKit that bundles the instance, HTTP, log, event and user
 * services. Each test drives one service through its public calls and then checks what ended up in
 * the database, phone preferences, secure storage, the analytics recorder and the recorded HTTP
 * posts. Offline paths are reached by flipping the stubbed phone's NetworkAccess between Internet
 * and None. Time zone and clock are faked through LocalClock and reset in finally blocks so later
 * tests see the real values.
 */
using System.Globalization;
using BadgerNotes.Converters;
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Repositories;
using BadgerNotes.Device;
using BadgerNotes.Enums;
using BadgerNotes.Helpers;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Models.MessageTypes;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services;
using BadgerNotes.Services.Core;
using BadgerNotes.Tests.Data;
using Microsoft.Maui.Networking;
using Mopups.Services;
using Newtonsoft.Json;
using Priderel.PatientPortal.ServiceModels.BabiesTimeline;
using Priderel.PatientPortal.ServiceModels.Log;
using Priderel.PatientPortal.ServiceModels.PushNotifications;
using Priderel.PatientPortal.ServiceModels.Reports;
using Priderel.Shared.Mobile.Framework.EventTracker;
using Priderel.Shared.Mobile.Framework.Popup;

namespace BadgerNotes.Tests.App;

/// <summary>
/// Putting every class in AppCollection stops xUnit from running them in parallel, which they need
/// because they all share the static Phone stubs and LocalClock.
/// </summary>
[Collection(AppCollection.Name)]
public class AppInstanceServiceTests(DataStoreFixture store) : IClassFixture<DataStoreFixture>
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so every test gets its own AppKit over the
    /// one class-wide database.
    /// </summary>
    private readonly AppKit _app = new(store);

    [Fact]
    public async Task ServerCodeComesFromTheBuildAndAnUnknownOneFallsBackToUkLive()
    {
        // The shipped code is a development code: kept as it is, even where the phone's zone makes the country NZ.
        LocalClock.Set("Pacific/Auckland");
        // The try/finally resets the clock even if the assert fails, so the Auckland zone cannot
        // leak into later tests.
        try { Assert.Equal("UKDEVLOCAL", await _app.Instance.GetEnvironmentFromBuildConfigAsync()); }
        finally { LocalClock.Reset(); }
        await _app.Instance.SetEnvironmentFromBuildConfigAsync();
        // The tuple checks in one assert that the stored code and the HTTP base URL moved
        // together.
        Assert.Equal(("UKDEVLOCAL", "http://127.0.0.1:5080/"), (await _app.Instance.GetStoredServerCodeAsync(), _app.Http.BaseUrl));
        Assert.True(await _app.Instance.IsDevEnvironmentAsync());

        // A known code is trimmed and taken; an unknown one changes nothing.
        await _app.Instance.SetEnvironmentAsync(" NZLIVE ");
        // Right after NZLIVE was accepted, this unknown code is expected to leave NZLIVE stored,
        // which the next assert proves.
        await _app.Instance.SetEnvironmentAsync("XXLIVE");
        Assert.Equal(("NZLIVE", "https://www.live-nz.example/"), (await _app.Instance.GetStoredServerCodeAsync(), _app.Http.BaseUrl));
        Assert.Equal(EnvironmentCountry.NZ, await _app.Instance.GetEnvironmentCountry());

        // A built-in code the app has no server for falls back to UK live.
        _app.Instance.Environments.Remove("UKDEVLOCAL");
        await _app.Instance.SetEnvironmentFromBuildConfigAsync();
        Assert.True(await _app.Instance.IsUKLiveEnvironmentAsync());
        // GetEnvironmentAsync returns the server base URL, not the code.
        Assert.Equal("https://www.live-uk.example/", await _app.Instance.GetEnvironmentAsync());
    }
}

[Collection(AppCollection.Name)]
public class IdleActivityServiceTests(DataStoreFixture store) : IClassFixture<DataStoreFixture>
{
    private readonly AppKit _app = new(store);

    [Fact]
    public async Task IdleTimeoutIsFiveMinutesForAutomationFifteenForDevAndTestThirtyOtherwise()
    {
        // Interlocked is used because the timeout event may be published from the sessions' timer
        // callbacks rather than the test thread.
        var published = 0;
        _app.Events.GetEvent<IdleActivityTimeoutMsg>().Subscribe(() => Interlocked.Increment(ref published));
        // Each session gets its own RecordingLogger, so a logged event shows which session timed
        // out.
        var sessions = new Dictionary<string, (IdleActivityService Service, DataStoreFixture.RecordingLogger Analytics)>();
        // The clock starts at zero so the minute offsets in the table below count from the start
        // of every session.
        LocalClock.Set(TimeSpan.Zero);
        try
        {
            foreach (var code in new[] { "UKDEVQA-AUTOMATION", "UKDEVQA", "UKUAT", "UKLIVE" })
            {
                // The instance ends on UKLIVE, so the expected differing timeouts only hold if
                // each session takes its timeout from the code in force when it starts.
                await _app.Instance.SetEnvironmentAsync(code);
                var analytics = new DataStoreFixture.RecordingLogger();
                sessions[code] = (new IdleActivityService(_app.Instance, _app.Log, _app.Events, new EventTrackerService(analytics)), analytics);
                await sessions[code].Service.StartTrackSessionAsync();
            }

            // The clock moves on with no activity; the sessions' timers tick every 3 seconds.
            foreach (var (minutes, timedOut) in new[]
                     {
                         (4, ""), (6, "UKDEVQA-AUTOMATION"), (14, "UKDEVQA-AUTOMATION"), (16, "UKDEVQA-AUTOMATION UKDEVQA UKUAT"),
                         (29, "UKDEVQA-AUTOMATION UKDEVQA UKUAT"), (31, "UKDEVQA-AUTOMATION UKDEVQA UKUAT UKLIVE")
                     })
            {
                // Worked through the table: at 6 minutes only the 5-minute automation session has
                // passed its limit; at 16 the 15-minute QA and UAT sessions join; at 31 UKLIVE
                // passes 30. Each row lists every session timed out so far, because a logged event
                // stays in its logger.
                LocalClock.Set(TimeSpan.FromMinutes(minutes));
                // Waiting 4 seconds covers more than one 3-second tick, so every timer sees the
                // new clock before the check.
                await Task.Delay(4000);
                // A session counts as timed out once its logger holds any event; the keys are
                // joined with spaces to compare with the table row.
                Assert.Equal(timedOut, string.Join(" ", sessions.Where(s => s.Value.Analytics.Events.Count > 0).Select(s => s.Key)));
            }

            // Each session times out once.
            Assert.Equal(4, published);
            // Exactly one event per logger shows later ticks do not fire the timeout again.
            Assert.All(sessions.Values, s => Assert.Equal(["UserIdleTimerTimedOut"], s.Analytics.Events));
        }
        finally
        {
            // Each session is ended so its timer stops before the clock is reset and cannot fire
            // into later tests.
            foreach (var session in sessions.Values)
                session.Service.EndTrackSession();
            LocalClock.Reset();
        }
    }
}

[Collection(AppCollection.Name)]
public class LogOutServiceTests(DataStoreFixture store) : IClassFixture<DataStoreFixture>
{
    /// <summary>
    /// PIN state flags that logout is expected to remove from preferences.
    /// </summary>
    private static readonly string[] PinKeys = ["IsPinSetup", "IsLockedOut", "IsInBackground", "IsOnPinPage"];
    private readonly AppKit _app = new(store);

    [Fact]
    public async Task LogoutWipesUserRolesPinAndConfigurationButKeepsServerCodeAndInstanceId()
    {
        var userId = Guid.NewGuid();
        await _app.Instance.SetEnvironmentAsync("UKDEVQA");
        // These setup calls fill in the stored instance id and related values first, so the wipe
        // has more than the two kept configuration keys to act on.
        await _app.Instance.CheckAndCreateAppInstanceIdAsync();
        var instanceId = await _app.Instance.GetAppInstanceIdAsync();
        await _app.Instance.GetIdentityProviderTypeAsync();
        await _app.Instance.GetDeviceHumanReadableId();
        await _app.Users.SetCurrentUser(new MobileUser { Id = userId.ToString(), Username = "mum@example.org", SelectedEntityId = Guid.NewGuid() });
        // A role row is inserted so that clearing the roles table is observable.
        await _app.Users.InsertUserRole(0, Guid.NewGuid(), null, Guid.NewGuid(), "Mum", "Mother", Guid.NewGuid(), false, "", true, false);
        foreach (var key in PinKeys)
            Phone.Preferences.Set(key, true);
        // Language is set as a preference that must survive logout, in contrast to the PIN keys.
        Phone.Preferences.Set("Language", "en");
        await Phone.SecureStorage.SetAsync("username", "mum@example.org");
        var analytics = new DataStoreFixture.RecordingLogger();
        var tracker = new EventTrackerService(analytics);
        // Both the logout and the idle service share one tracker, so the analytics list holds
        // every event either of them reports.
        var logout = new LogOutService(_app.Auth, _app.Config, _app.Instance, Phone.SecureStorage, Phone.Preferences, _app.Log, tracker,
            new VideoService(_app.Http, _app.Log, Phone.Connectivity), new IdleActivityService(_app.Instance, _app.Log, _app.Events, tracker));

        await logout.EndSession();

        // Ordering the keys makes the check independent of row order in the Configuration table.
        Assert.Equal(["APP_INSTANCE_ID", "SERVER_CODE"], (await store.Db.Table<Configuration>()).Select(c => c.Key).Order());
        Assert.Equal(instanceId, await _app.Instance.GetAppInstanceIdAsync());
        Assert.Null(await _app.Users.GetCurrentUser());
        Assert.Empty(await _app.Users.GetAllUserRoles());
        Assert.All(PinKeys, key => Assert.False(Phone.Preferences.ContainsKey(key)));
        Assert.Equal("en", Phone.Preferences.Get("Language", ""));
        Assert.Null(await Phone.SecureStorage.GetAsync("username"));
        // The logout is still logged, for the user who left.
        Assert.Equal(["AppLogout"], analytics.Events);
        // Exactly one HTTP post is expected, and its payload must be a list holding a single
        // ActivityLogModel.
        var logged = Assert.Single((List<ActivityLogModel>)Assert.Single(_app.Http.Posts).Data);
        Assert.Equal((ActivityType.AppLogout, userId), (logged.ActivityType, logged.UserId));
    }
}

[Collection(AppCollection.Name)]
public class MessageInboxServiceTests(DataStoreFixture store) : IClassFixture<DataStoreFixture>
{
    private readonly AppKit _app = new(store);

    [Fact]
    public async Task ReadsMarkedOfflineQueueInPreferencesAndOnlineOnesGoToTheServer()
    {
        var entity = Guid.NewGuid();
        // The repository runs on the shared fixture database, so the inbox fetched here is stored
        // in the same tables the repository tests use.
        var inbox = new MessageInboxService(new MessageInboxRepository(store.Db), _app.Events, new RecordingsHelper(new PopupService(_app.Events, MopupService.Instance)),
            _app.Http, _app.Log, Phone.Connectivity, _app.Instance);
        // The fake server is routed by path: the inbox call returns three messages, a mark-as-read
        // returns true, and anything else gets null.
        _app.Http.Answer = path => path.Contains("GetMessageInbox") ? new List<InboxMessage> { new() { Id = 1 }, new() { Id = 2 }, new() { Id = 3 } }
            : path.Contains("MarkMessageAsRead") ? true : null;
        var messages = (await inbox.GetMessageInbox(entity, default)).Inbox;

        // Going offline before marking messages 1 and 2 sends both marks down the queued path.
        Phone.Connectivity.NetworkAccess = NetworkAccess.None;
        foreach (var message in messages.Where(m => m.Id != 3))
        {
            message.IsRead = true;
            // Offline, MarkAsRead returns false because no server confirmed it, even though the
            // read is kept locally.
            Assert.False(await inbox.MarkAsRead(entity, message, default));
        }
        // The only post is the inbox fetch; the offline marks sent nothing.
        Assert.Single(_app.Http.Posts);
        // The offline queue is a JSON list of Message stored under the OfflineReadMessages
        // preference; the ids are ordered before comparing.
        Assert.Equal([1L, 2L], JsonConvert.DeserializeObject<List<Message>>(Phone.Preferences.Get("OfflineReadMessages", ""))!.Select(m => m.Id).Order());
        // The count is 1, only message 3, so local read marks count at once even though the server
        // has not seen them.
        Assert.Equal(1, await inbox.GetUnreadMessageCount(entity, default));

        Phone.Connectivity.NetworkAccess = NetworkAccess.Internet;
        Assert.True(await inbox.MarkAsRead(entity, messages.Single(m => m.Id == 3), default));
        // The online mark posts to a path carrying the entity id, with the message id as a long
        // for its body.
        Assert.Equal(($"api/MessageInboxApi/MarkMessageAsRead/{entity}", (object)3L), _app.Http.Posts.Last());
    }
}

[Collection(AppCollection.Name)]
public class ReportServiceTests(DataStoreFixture store) : IClassFixture<DataStoreFixture>
{
    private readonly AppKit _app = new(store);

    [Fact]
    public async Task DownloadedReportsAreKeptWhileListedAtTheSameVersionAndServedOffline()
    {
        var (entity, q1, q2, q3) = (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
        // Builds a report type with one summary per (query, version) pair, all under the test's
        // entity.
        ReportTypeDetailsResponseModel Type(string id, int order, params (Guid Query, int Version)[] reports) => new(id, ReportMode.MultiReport, id, order,
            reports.Select(r => new ReportSummaryResponseModel(entity, id, "Scan", DateTime.UtcNow, "", 0, r.Version, r.Query, null)).ToList());
        var service = new ReportService(_app.Http, new ReportRepository(store.Db), new FileService(new FileRepository(store.Db), _app.Http), Phone.Connectivity);
        // Every download asks for type "A" by query id.
        Task<ReportResponseModel?> Download(Guid query) => service.DownloadReportAsync(true, entity, "A", query, true, default);
        // The answer lambda captures the types variable itself, so reassigning it later changes
        // what the fake server lists.
        var types = new List<ReportTypeDetailsResponseModel> { Type("B", 2, (q3, 1)), Type("A", 1, (q1, 1), (q2, 1)) };
        // Only q1 has content on the server; a download of q2 gets null.
        _app.Http.Answer = path => path.EndsWith($"GetMaternityReportTypes/{entity}") ? types
            : path.EndsWith($"GetMaternityReport/{entity}/A/{q1}") ? new ReportResponseModel(entity, "A", "Scan", "<p>1</p>", DateTime.UtcNow, "", 0, 1, false, q1) : null;

        // Types come back in their order value (A is 1, B is 2), although the server lists B
        // first.
        Assert.Equal(["A", "B"], (await service.UpdateAllReportsAsync(entity, true, true, default)).Select(t => t.ReportTypeId));
        Assert.Equal("<p>1</p>", (await Download(q1))!.HtmlContent);

        // Listed again at the same version the content stays; a type no longer listed goes.
        types = [Type("A", 1, (q1, 1), (q2, 2))];
        // In this listing q1 keeps version 1, q2 goes to version 2, and type B is dropped.
        Assert.Equal(["A"], (await service.UpdateAllReportsAsync(entity, true, true, default)).Select(t => t.ReportTypeId));
        Phone.Connectivity.NetworkAccess = NetworkAccess.None;
        // The post count is saved so that the offline downloads can be shown to send nothing.
        var posts = _app.Http.Posts.Count;
        Assert.Equal("<p>1</p>", (await Download(q1))!.HtmlContent);
        // q2 was never stored, because its server answer was null, so offline there is nothing to
        // return.
        Assert.Null(await Download(q2));
        Assert.Equal(posts, _app.Http.Posts.Count);

        // A new version of a report drops the stored content.
        Phone.Connectivity.NetworkAccess = NetworkAccess.Internet;
        // q1 moves to version 2 while online, so the sync sees a changed version.
        types = [Type("A", 1, (q1, 2))];
        await service.UpdateAllReportsAsync(entity, true, true, default);
        Phone.Connectivity.NetworkAccess = NetworkAccess.None;
        // Offline q1 now returns null: its stored content went with the old version.
        Assert.Null(await Download(q1));
    }
}

[Collection(AppCollection.Name)]
public class LogServiceTests(DataStoreFixture store) : IClassFixture<DataStoreFixture>
{
    private readonly AppKit _app = new(store);

    [Fact]
    public async Task LogsQueueOfflineAndLeaveTheQueueOnlyInBatchesTheServerTook()
    {
        // A repository on the same database lets the test count queued rows directly.
        var queue = new OfflineLogRepository(store.Db);
        var entity = Guid.NewGuid();
        Phone.Connectivity.NetworkAccess = NetworkAccess.None;
        // Sixty entries are logged while offline, more than one upload batch of 50.
        for (var i = 0; i < 60; i++)
            await _app.Log.LogActivityAsync(ActivityType.AppStart);
        // Even with forceSyncLogs the exception stays queued, since the phone is offline.
        await _app.Log.LogExceptionAsync("Sync", new InvalidOperationException("boom"), forceSyncLogs: true);
        Assert.Empty(_app.Http.Posts);

        // The server takes the first batch of 50 and fails the next: the upload stops there.
        Phone.Connectivity.NetworkAccess = NetworkAccess.Internet;
        var calls = 0;
        // The first post succeeds and every later one gets null, so the second batch fails.
        _app.Http.Answer = _ => ++calls == 1 ? true : null;
        await _app.Log.UploadLogsAsync(entity);
        // Each post is reduced to its path and payload size for a compact comparison.
        var batches = _app.Http.Posts.Select(p => (p.Path, ((System.Collections.IList)p.Data).Count)).ToList();
        // After the failed 10-entry batch no exception upload is posted.
        Assert.Equal([("api/LogApi/UploadActivityLogs", 50), ("api/LogApi/UploadActivityLogs", 10)], batches);
        // Entries logged with no care record go under the one given.
        Assert.All((List<ActivityLogModel>)_app.Http.Posts[0].Data, l => Assert.Equal(entity, l.EntityId));
        // CountActivityAsync(false) counts every queued activity; here the 10 rejected ones and
        // the exception remain.
        Assert.Equal((10, 1), (await queue.CountActivityAsync(false), await queue.CountExceptionsAsync()));

        // Now every post succeeds, so the remaining queue drains.
        _app.Http.Answer = _ => true;
        await _app.Log.UploadLogsAsync(entity);
        // Skip(2) passes over the earlier two posts; activities are sent before exceptions.
        Assert.Equal(["api/LogApi/UploadActivityLogs", "api/LogApi/UploadExceptionLogs"], _app.Http.Posts.Skip(2).Select(p => p.Path));
        Assert.Equal((0, 0), (await queue.CountActivityAsync(false), await queue.CountExceptionsAsync()));
    }
}

[Collection(AppCollection.Name)]
public class BabyServiceTests(DataStoreFixture store) : IClassFixture<DataStoreFixture>
{
    private readonly AppKit _app = new(store);

    [Fact]
    public async Task BabyOverviewIsStoredOnlineAndTheLastCopyServesOfflineOrOnAFailedCall()
    {
        var (pregnancy, baby) = (Guid.NewGuid(), Guid.NewGuid());
        var service = new BabyService(_app.Http, new BabyRepository(store.Db), Phone.Connectivity);
        // The fake server returns the same overview for any path.
        _app.Http.Answer = _ => new BabiesContentModel { EntryNumberKey = 3, FirstName = "Ada" };
        Assert.Equal("Ada", (await service.GetSingleOverviewAsync(pregnancy, baby, 3, default))!.FirstName);

        // A null answer plays a failed call; the stored copy from the previous call is returned
        // instead.
        _app.Http.Answer = _ => null;
        Assert.Equal("Ada", (await service.GetSingleOverviewAsync(pregnancy, baby, 3, default))!.FirstName);
        // Offline the stored copy is still served.
        Phone.Connectivity.NetworkAccess = NetworkAccess.None;
        Assert.Equal("Ada", (await service.GetSingleOverviewAsync(pregnancy, baby, 3, default))!.FirstName);
        // Entry 4 was never stored, so offline it has nothing to return.
        Assert.Null(await service.GetSingleOverviewAsync(pregnancy, baby, 4, default));
        // Only the two online calls posted; the offline ones did not.
        Assert.Equal(2, _app.Http.Posts.Count);
    }
}

[Collection(AppCollection.Name)]
public class ConverterTests(DataStoreFixture store) : IClassFixture<DataStoreFixture>
{
    private readonly AppKit _app = new(store);

    /// <summary>
    /// Calls a converter with an object target type, no parameter and the invariant culture, as
    /// bindings would.
    /// </summary>
    private static object Convert(IValueConverter converter, object? value) => converter.Convert(value, typeof(object), null, CultureInfo.InvariantCulture);

    /// <summary>
    /// Requires the span to carry exactly one gesture recognizer and runs its command with its own
    /// parameter, as a tap would.
    /// </summary>
    private static void Tap(Span span)
    {
        var tap = (TapGestureRecognizer)Assert.Single(span.GestureRecognizers);
        tap.Command.Execute(tap.CommandParameter);
    }

    [Fact]
    public void MessageTypesTakeTheirThemeColourAndUnknownTypesTheNotificationOne()
    {
        var types = new[] { MessageType.Notification, MessageType.RedWarningReading, MessageType.AmberWarningReading, MessageType.InformationalReading, (MessageType)9 };
        // The cast value outside Notification and the three readings is expected to come out
        // purple like Notification.
        Assert.Equal([Colors.Purple, Colors.Red, Colors.Orange, Colors.Blue, Colors.Purple], types.Select(t => Convert(new MessageTypeToColorConverter(), t)));
    }

    [Fact]
    public void FlyoutNamesMaternityRecordsAndEveryOtherRecordABabyDiary()
    {
        var converter = new AppFlyoutSelectEntityToKindNameConverter();
        // The label is the resource prefix, a space and the record's SubHeaderText.
        Assert.Equal($"{AppResources.FlyoutCareRecordTypeMaternity} Mum", Convert(converter, new CareRecordModel { RecordType = CareRecordType.MaternityNotes, SubHeaderText = "Mum" }));
        Assert.Equal($"{AppResources.FlyoutCareRecordTypeBabyDiary} Ada", Convert(converter, new CareRecordModel { RecordType = CareRecordType.BabyDiary, SubHeaderText = "Ada" }));
    }

    [Fact]
    public void HospitalNumbersBecomeLinksThatDial()
    {
        var converter = new HospitalNumbersConverter(_app.Log);
        // The input holds one line with a phone number and one line with none.
        var text = (FormattedString)Convert(converter, "Ward: 01234 567890\nReception");
        // Exactly one span is tappable: the number itself.
        var link = Assert.Single(text.Spans, s => s.GestureRecognizers.Count > 0);
        Assert.Equal("01234 567890", link.Text);
        Assert.Contains(text.Spans, s => s.Text == "Reception ");
        Tap(link);
        // The tap opens a tel: URI holding the number as written, space included.
        Assert.Equal("tel:01234 567890", Assert.Single(Phone.Launcher.Opened));
        // Null input yields only the no-contacts resource text.
        Assert.Equal(AppResources.NoHospitalContactsFound, ((FormattedString)Convert(converter, null)).ToString());
    }

    [Fact]
    public void NoteLinksOpenInTheBrowserItalicsStayAndOtherTextIsShownAsItIs()
    {
        var converter = new HtmlHyperLinkLabelConverter(Phone.Preferences, _app.Log, Phone.Browser, new PopupService(_app.Events, MopupService.Instance));
        var text = (FormattedString)Convert(converter, "See <a href=\"https://leaflets.example/1\">the leaflet</a> <i>soon</i>");
        // The link text is bold and the italic tag's text stays italic; plain text between them
        // has no attributes.
        Assert.Equal([("See ", FontAttributes.None), ("the leaflet", FontAttributes.Bold), (" ", FontAttributes.None), ("soon", FontAttributes.Italic)],
            text.Spans.Select(s => (s.Text, s.FontAttributes)));
        // Index 1 is the link span.
        Tap(text.Spans[1]);
        Assert.Equal("https://leaflets.example/1", Assert.Single(Phone.Browser.Opened).OriginalString);
        // A tag outside links and italics is kept in one span with its markup as literal text.
        Assert.Equal("<b>Hi</b>", Assert.Single(((FormattedString)Convert(converter, "<b>Hi</b>")).Spans).Text);
    }
}
