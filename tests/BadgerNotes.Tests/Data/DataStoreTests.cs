/*
 * Checks the app's SQLite store against a real database file, one repository at a time:
 * configuration, the signed-in user and roles, the message inbox, the offline log queues, timeline
 * and diary upserts, and the reference library cache. xUnit creates one DataStoreFixture for the
 * whole class, so every test shares its database. Each test therefore uses its own new GUIDs or
 * keys. Counts that assume an empty table hold only because no other test here writes that table.
 */
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Data.Repositories;
using Priderel.PatientPortal.ServiceModels.Diary;
using Priderel.PatientPortal.ServiceModels.Log;
using Priderel.PatientPortal.ServiceModels.Timeline;
using ReferenceLibraryXPlatform;

namespace BadgerNotes.Tests.Data;

/// <summary>
/// The rules the jobs rest on in 003's SQLite store, through DatabaseContextService and the
/// repositories on a real file.
/// </summary>
public class DataStoreTests(DataStoreFixture store) : IClassFixture<DataStoreFixture>
{
    [Fact]
    public async Task DatabaseIsAFileInTheAppDataFolderKeyedFromSecureStorageAndRunsWithoutSqlCipher()
    {
        // The database is expected as the file badgernotes.db directly inside the fixture's app
        // data folder.
        Assert.True(File.Exists(Path.Combine(store.AppDataDirectory, "badgernotes.db")));
        // The key comes from secure storage under DatabasePassword; the test only requires that
        // some non-empty value was stored there, never what it is.
        Assert.False(string.IsNullOrEmpty(await store.SecureStorage.GetAsync("DatabasePassword")));
        // The store is expected to have logged that SQLCipher failed to load and still to have
        // created and keyed the file, as the two checks above show.
        Assert.Contains(store.Logger.Exceptions, e => e.Message == "Failed to load SQLCipher");
    }

    [Fact]
    public async Task LogoutConfigurationWipeKeepsServerCodeAndAppInstanceId()
    {
        var config = new ConfigurationRepository(store.Db);
        var appInstanceId = Guid.NewGuid();
        await config.UpdateConfigurationAsync("SERVER_CODE", "UKDEVLOCAL");
        await config.UpdateConfigurationAsync("APP_INSTANCE_ID", appInstanceId.ToString());
        // GetOrDefault on a missing key is given first. The update below then overwrites it, and
        // the read on the next line, given a different default, returns the stored second, so a
        // stored value wins over the default.
        await config.GetOrDefaultConfigurationAsync("REFRESH_TOKEN", "first");
        await config.UpdateConfigurationAsync("REFRESH_TOKEN", "second");
        Assert.Equal("second", (await config.GetOrDefaultConfigurationAsync("REFRESH_TOKEN", "unused")).Value);

        // The list names the keys to keep; every other configuration row, here the refresh token,
        // is deleted.
        await config.DeleteAllConfigurationAsync(new List<string> { "SERVER_CODE", "APP_INSTANCE_ID" });

        Assert.False(await config.HasConfigurationAsync("REFRESH_TOKEN"));
        Assert.Equal("UKDEVLOCAL", (await config.GetConfigurationAsync("SERVER_CODE")).Value);
        // The instance id is read back as a Guid, so it must survive the round trip through its
        // string form.
        Assert.Equal(appInstanceId, await config.GetGuidConfigurationItemAsync("APP_INSTANCE_ID"));
    }

    [Fact]
    public async Task SignInKeepsOneUserRolesAreReplacedWholeAndLogoutClearsBoth()
    {
        var users = new MobileUserRepository(store.Db);
        await users.SetCurrentUser(new MobileUser { Id = "first", Username = "a@example.org" });
        // A second sign-in must leave the later user as the current one.
        await users.SetCurrentUser(new MobileUser { Id = "second", Username = "b@example.org" });
        Assert.Equal("second", (await users.GetCurrentUser()).Id);

        Guid oldEntity = Guid.NewGuid(), newEntity = Guid.NewGuid(), careLocation = Guid.NewGuid();
        await users.InsertUserRole(1, oldEntity, null, Guid.NewGuid(), "Old record", "Mother", Guid.NewGuid(), false, "", true, false);
        // Roles are replaced as a whole by deleting them all before inserting the new set; the
        // lookup by the old entity id below must then find nothing.
        await users.DeleteAllRoles();
        await users.InsertUserRole(2, newEntity, careLocation, Guid.NewGuid(), "Baby diary", "Mother", Guid.NewGuid(), true, "Baby", false, true);

        var role = Assert.Single(await users.GetAllUserRoles());
        // The tuple checks that the second insert's entity, its non-null care location (the first
        // role had none) and its three flags come back as passed.
        Assert.Equal((newEntity, careLocation, true, false, true), (role.EntityId, role.CareLocationId, role.IsBabyDiary, role.IsOpen, role.IsHidden));
        Assert.Null(await users.GetUserRoleForEntityIdAsync(oldEntity));

        // One call clears both the current user and every role.
        await users.DeleteAllDataAsync();
        Assert.Null(await users.GetCurrentUser());
        Assert.Empty(await users.GetAllUserRoles());
    }

    [Fact]
    public async Task MessageInboxIsReplacedByTheServerListNewestFirstAndKeepsTheReadMark()
    {
        var inbox = new MessageInboxRepository(store.Db);
        await inbox.InsertMessageAsync(new Message { Id = 1, Content = "stale" });
        var now = DateTime.UtcNow;

        // The inbox is refreshed by deleting everything and inserting the server's list, so the
        // stale message with Id 1 must not appear.
        await inbox.DeleteAllMessagesAsync();
        await inbox.InsertMessageAsync(new Message { Id = 2, Content = "older", ReceivedOn = now.AddHours(-1) });
        await inbox.InsertMessageAsync(new Message { Id = 3, Content = "newer", ReceivedOn = now });
        // Messages were inserted older first, yet come back ordered by ReceivedOn descending:
        // newer (now), then older (one hour earlier).
        var messages = await inbox.GetMessageInboxAsync();
        Assert.Equal(new[] { "newer", "older" }, messages.Select(m => m.Content));

        // Index 1 is the older message, Id 2; the update must persist its read flag while leaving
        // Id 3 unread and the order unchanged.
        messages[1].IsRead = true;
        await inbox.UpdateMessageAsync(messages[1]);
        Assert.Equal(new[] { (3L, false), (2L, true) }, (await inbox.GetMessageInboxAsync()).Select(m => (m.Id, m.IsRead)));
    }

    [Fact]
    public async Task OfflineLogsQueueOldestFirstUntilDeleted()
    {
        var logs = new OfflineLogRepository(store.Db);
        foreach (var type in new[] { ActivityType.AppStart, ActivityType.MaternityNotesLeafletLoaded, ActivityType.ViewLoad })
        {
            await logs.InsertActivityAsync(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), type, "{}", new AppInfoModel(), new DeviceInfoModel(), new NetworkInfoModel(), new BatteryInfoModel());
        }
        // The leaflet activity needs a signed-in user, so it is not counted for unauthenticated upload.
        Assert.Equal((3, 2), (await logs.CountActivityAsync(false), await logs.CountActivityAsync(true)));

        // Batches are taken oldest first in insertion order: with three queued and a size of two,
        // AppStart and the leaflet activity come out and ViewLoad stays.
        var batch = await logs.GetNextActivityBatchAsync(2);
        Assert.Equal(new[] { ActivityType.AppStart, ActivityType.MaternityNotesLeafletLoaded }, batch.Select(l => l.ActivityType));
        // Only the batch passed is deleted, so the single next activity is the one left behind.
        await logs.DeleteActivitiesAsync(batch);
        Assert.Equal(ActivityType.ViewLoad, (await logs.GetNextActivityAsync()).ActivityType);

        foreach (var description in new[] { "first", "second" })
        {
            // The description and the exception's message are the same word, so the batch below
            // can be checked by ExceptionMessage and the single read by Description.
            await logs.InsertExceptionAsync(logs.BuildOfflineExceptionLog(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), description, new InvalidOperationException(description), null, null, null, null));
        }
        var exceptions = await logs.GetNextExceptionBatchAsync(10);
        Assert.Equal(new[] { "first", "second" }, exceptions.Select(e => e.ExceptionMessage));
        // Deleting the first of the two leaves one queued exception, which becomes both the next
        // one and the whole count.
        await logs.DeleteExceptionsAsync(exceptions.Take(1).ToList());
        Assert.Equal(("second", 1), ((await logs.GetNextExceptionAsync()).Description, await logs.CountExceptionsAsync()));
    }

    [Fact]
    public async Task TimelineAndDiaryUpsertsKeepOneCopyHoldingTheLatest()
    {
        var timelines = new TimelineRepository(store.Db);
        var planner = new PregnancyPlannerRepository(store.Db);
        var babyDiaries = new BabyDiaryRepository(store.Db);
        Guid pregnancy = Guid.NewGuid(), baby = Guid.NewGuid(), leaflet = Guid.NewGuid();
        var day = new DateTime(2026, 3, 1, 12, 0, 0, DateTimeKind.Utc);

        // Two passes over the same pregnancy, baby and planner day: the first writes no leaflets,
        // the text first and a diary day at the fixed noon; the second writes one leaflet, the
        // text second and the next day.
        foreach (var (text, days) in new[] { ("first", 0), ("second", 1) })
        {
            await timelines.UpsertTimelineModelAsync(pregnancy, new TimelineModel { RecommendedLeaflets = days == 0 ? new() : new() { leaflet } });
            await planner.UpsertDiaryEntryAsync(pregnancy, 7, text);
            await babyDiaries.UpsertOfflineDiaryAsync(baby, new Diary { EntityId = baby, DiaryDays = new() { new DiaryDay { Day = day.AddDays(days) } } });
        }

        // Only the second pass's leaflet is returned, so the upsert replaced the empty list
        // instead of keeping both timelines.
        Assert.Equal(new[] { leaflet }, await timelines.GetRecommendedReadingAsync(pregnancy));
        Assert.Equal("second", (await planner.GetOfflineDiaryEntryAsync(pregnancy, 7)).DiaryEntry);
        // A raw count over EntryDiary for the pregnancy proves the two planner upserts left one
        // row, not two.
        Assert.Equal(1, await store.Db.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM EntryDiary WHERE PregnancyEntityId = ?", pregnancy));
        // The window one hour either side of the first pass's noon finds nothing, because the
        // second upsert replaced that diary with one holding only the next day.
        Assert.Null(await babyDiaries.GetOfflineDiaryForDay(baby, day.AddHours(-1), day.AddHours(1)));
        // Hours 23 to 25 after the first noon bracket the next day's noon at hour 24, which is
        // found.
        Assert.Equal(day.AddDays(1), (await babyDiaries.GetOfflineDiaryForDay(baby, day.AddHours(23), day.AddHours(25))).Day);
    }

    [Fact]
    public void ReferenceLibraryCacheStoresLibrariesHeadingsAndKnibbletsWithTheirTags()
    {
        // The repository is used only through IReferenceLibraryCache, whose calls here are
        // synchronous.
        IReferenceLibraryCache cache = new ReferenceLibraryRepository(store.Db);
        var heading = new TreeNode { Id = Guid.NewGuid(), Heading = "Labour", Children = new() { new TreeNode { Id = Guid.NewGuid(), Heading = "Pain relief" } } };
        var library = new Library { Id = Guid.NewGuid(), Title = "Leaflets", Root = heading, LastUpdatedUtc = DateTime.UtcNow };
        DisplayIdPair diet = new() { Id = Guid.NewGuid(), Displayname = "diet" }, sleep = new() { Id = Guid.NewGuid(), Displayname = "sleep" };
        var knibblet = new Knibblet { Id = Guid.NewGuid(), Title = "Eating well", TopicId = "nutrition", LastUpdatedUtc = DateTime.UtcNow, Tags = new() { diet, sleep } };
        var request = new ClientKnibbletRequest(knibblet.Id, ContentOptions.IncludeContent);
        cache.Persist(library);
        cache.Persist(heading);
        // A knibblet is stored under the request that fetched it and is read back with the same
        // request.
        cache.Persist(request, knibblet);

        Assert.Equal("Pain relief", cache.GetLibrary(library.Id).Root.Children.Single().Heading);
        Assert.Equal("Labour", cache.GetHeadingTree(heading.Id).Heading);
        // Tags are ordered before comparing, so the cache need not keep their order.
        Assert.Equal(new[] { "diet", "sleep" }, cache.GetKnibblet(request).Tags.Select(t => t.Displayname).Order());
        Assert.Equal(knibblet.Id, Assert.Single(cache.Search(new KnibbletSearchParams { Tags = new("diet", "sleep") })).Id);
        Assert.Equal(knibblet.Id, Assert.Single(cache.Search(new KnibbletSearchParams { TopicIds = new("nutrition") })).Id);
        // The query leaf matches the title Leaflets despite its capital L, so library search
        // matches part of a title without regard to case.
        Assert.Equal(library.Id, Assert.Single(cache.Search(new LibrarySearchParams { QueryString = "leaf" })).Id);

        knibblet.Tags = new() { sleep };
        // Persisting again under the same request replaces the stored tags, so diet is no longer
        // found.
        cache.Persist(request, knibblet);
        Assert.Empty(cache.Search(new KnibbletSearchParams { Tags = new("diet") }));
        // A second knibblet with the same tag: both keep it.
        var restWell = new Knibblet { Id = Guid.NewGuid(), Title = "Resting well", LastUpdatedUtc = DateTime.UtcNow, Tags = new() { sleep } };
        cache.Persist(new ClientKnibbletRequest(restWell.Id, ContentOptions.IncludeContent), restWell);
        // The shared sleep tag links to both knibblets, so storing the second did not take the tag
        // from the first.
        Assert.Equal(new[] { "Eating well", "Resting well" }, cache.Search(new KnibbletSearchParams { Tags = new("sleep") }).Select(k => k.Title).Order());

        // Eviction clears libraries and knibblets alike, and reads of either then return null.
        cache.EvictAll();
        Assert.Null(cache.GetLibrary(library.Id));
        Assert.Null(cache.GetKnibblet(request));
    }
}
