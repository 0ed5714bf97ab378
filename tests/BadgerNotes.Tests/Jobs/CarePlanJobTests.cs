/*
 * Runs care plan and shell journeys end to end against the started app held by PhoneAppFixture. It
 * issues text commands through RunAsync, waits with WaitForAsync on conditions read from the
 * visible page's bindings, and reads or changes server state through Server. A test that alters
 * server data captures what it touches first and puts it back in a finally block, so later tests
 * in the collection find the seeded state. Records are picked by fixed ids, and list items by the
 * index of their first match in the bound list, so taps stay correct if the list order differs.
 */
using BadgerNotes.Device;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Tests.Start;
using PortalServer;
using Priderel.Shared.Mobile.Framework.CustomControls.FlyoutView;

namespace BadgerNotes.Tests.Jobs;

/// <summary>
/// The shell and care plan jobs (J10–J15, J21), driven through the host's commands on the app started
/// from MauiProgram against the server stand-in, each with one harmless mistake where the job checks
/// for one. Entries of the timeline are touched by their labels (press), as the user taps them.
/// </summary>
[Collection(PhoneAppCollection.Name)]
public class CarePlanJobTests(PhoneAppFixture phone)
{
    /// <summary>
    /// Fixed ids of the seeded records these tests choose, and of the two records the invite in J21
    /// adds.
    /// </summary>
    private static readonly Guid Pregnancy = new("22222222-2222-2222-2222-222222222221"), OldPregnancy = new("22222222-2222-2222-2222-222222222220"),
        BabyDiary = new("44444444-4444-4444-4444-444444444441"), NewPregnancy = new("22222222-2222-2222-2222-222222222222"), NewBabyDiary = new("44444444-4444-4444-4444-444444444442");

    /// <summary>
    /// Looks up the account for the fixture's Jane email in a server state; the ! assumes that
    /// account is seeded.
    /// </summary>
    private static Account Jane(State s) => s.ByEmail(PhoneAppFixture.Jane)!;

    /// <summary>The index of the first item of a bound list that matches.</summary>
    private int Index<T>(string list, Func<T, bool> match) => ((IEnumerable<object>)phone.Screen.Read(list)!).Cast<T>().ToList().FindIndex(item => match(item));

    /// <summary>
    /// Walks up from the visible page through its parents to the TabbedPage that holds it, and
    /// returns that page's tab titles in order.
    /// </summary>
    private string[] Tabs()
    {
        Element page = phone.Screen.VisiblePage!;
        while (page is not TabbedPage)
            page = page.Parent;
        return ((TabbedPage)page).Children.Select(tab => tab.Title).ToArray();
    }

    /// <summary>Chooses the record in the flyout; waits for the page its route leads to.</summary>
    private async Task ChooseRecordAsync(Guid entityId, string page)
    {
        // The flyout entry is addressed by the index its id has in the bound CareRecords list, so
        // the tap lands on the right record wherever it sits.
        await phone.RunAsync($"tap NavigateToCareRecordCommand CareRecords[{Index<CareRecordModel>("CareRecords", r => r.Id == entityId)}]");
        // Waiting on both the top page and SelectedCareRecord keeps the test from going on while
        // the previous record's page is still showing.
        await phone.WaitForAsync(() => phone.Screen.Top == page && phone.Screen.Read("SelectedCareRecord") is CareRecordModel r && r.Id == entityId, page);
    }

    /// <summary>
    /// Taps the flyout entry whose AutomationId equals the page name; it does not wait for that
    /// page.
    /// </summary>
    private async Task OpenFromFlyoutAsync(string page) =>
        await phone.RunAsync($"tap NavigateToFlyoutRouteCommand FlyoutNavigationItems[{Index<FlyoutNavigationItem>("FlyoutNavigationItems", i => i.AutomationId == page)}]");

    /// <summary>
    /// The timeline counts as shown only once CarePlanPage is on top and its entries list is not
    /// empty, so later reads do not meet an empty timeline.
    /// </summary>
    private async Task CarePlanShownAsync() => await phone.WaitForAsync(() => phone.Screen.Top == "CarePlanPage" && phone.Screen.Read("TimelineModel.Entries") is System.Collections.ICollection { Count: > 0 }, "the timeline");

    [Fact]
    public async Task J10_TheFlyoutSwitchesRecordsEachWithItsTabsAndAUserWithoutRecordsSeesTheEmptyPages()
    {
        await phone.StartAsync();
        await phone.SignInAsync();
        await CarePlanShownAsync();
        // A pregnancy record shows these four tabs, in this order.
        Assert.Equal([AppResources.CarePlanPageTitle, AppResources.MaternityRecordTabTitle, AppResources.ConversationsTabTitle, AppResources.LibraryTabTitle], Tabs());
        // The record opened at sign-in has one unread message.
        await phone.WaitForAsync(() => (string?)phone.Screen.Read("UnreadMessagesCount") == "1", "the 2026 record's unread message");
        await phone.RunAsync("tab Conversations");
        await phone.ShownAsync("ConversationListPage");
        await phone.RunAsync("tab Library");
        await phone.ShownAsync("LibraryPage");
        // tab 0 returns to the care plan tab before the flyout is used.
        await phone.RunAsync("tab 0");

        // Each record chosen shows its own bell, conversations and library, not the last record's.
        await ChooseRecordAsync(OldPregnancy, "CarePlanPage");
        await phone.WaitForAsync(() => (string?)phone.Screen.Read("UnreadMessagesCount") == "0", "the 2024 record's bell");
        await phone.RunAsync("tab Conversations");
        await phone.ShownAsync("ConversationListPage");
        // This record's conversation list loads without an error.
        Assert.Equal(false, phone.Screen.Read("HasError"));
        await phone.RunAsync("tab Library");
        await phone.WaitForAsync(() => phone.Screen.Read("LibraryKnibbletGroups") is System.Collections.ICollection { Count: > 0 }, "the 2024 record's library");
        await phone.RunAsync("tab 0");
        await ChooseRecordAsync(Pregnancy, "CarePlanPage");
        await phone.WaitForAsync(() => (string?)phone.Screen.Read("UnreadMessagesCount") == "1", "the 2026 record's bell again");

        await ChooseRecordAsync(BabyDiary, "CarePlanPage");
        // A baby diary record has three tabs, with no conversations tab.
        Assert.Equal([AppResources.TimelinePageTitle, AppResources.BabyReportsTabTitle, AppResources.LibraryTabTitle], Tabs());

        // Adding a record needs the network: offline, the flyout says so.
        await phone.RunAsync("offline");
        await OpenFromFlyoutAsync("AddCareRecordPage");
        // PopupText joins the popup's parts with " / ", so only the first part, the message, is
        // compared.
        Assert.Equal(AppResources.CareRecordAddOfflineWarning, phone.Screen.PopupText?.Split(" / ")[0]);
        // back dismisses the warning before the network is restored.
        await phone.RunAsync("back", "online");

        // The grants are copied into a new list so the finally block can restore them after
        // RemoveAll and Clear change the server's list.
        var grants = phone.Server(s => Jane(s).Grants.ToList());
        try
        {
            // No open record left: the page says so (and offers to add one).
            phone.Server(s => Jane(s).Grants.RemoveAll(g => s.Records[g.EntityId].IsOpen));
            // With no grants to open records left on the server, choosing a record lands on
            // NoSelectedCareRecordPage instead of the care plan.
            await ChooseRecordAsync(OldPregnancy, "NoSelectedCareRecordPage");
            Assert.Equal(AppResources.NoOpenRecords, phone.Screen.Read("CareRecordsText"));

            // No record at all: no data, with the message.
            phone.Server(s => Jane(s).Grants.Clear());
            // The first flyout entry is tapped directly, because which record it is no longer
            // matters once the server holds no grants.
            await phone.RunAsync($"tap NavigateToCareRecordCommand CareRecords[0]");
            await phone.WaitForAsync(() => phone.Screen.Top == "NoDataPage" && (string?)phone.Screen.Read("Text") == AppResources.NoDataCareRecords, "no data");
        }
        finally
        {
            // Restores the captured grants however the test ended, so later tests see the seeded
            // records.
            phone.Server(s => Jane(s).Grants = grants);
        }
    }

    [Fact]
    public async Task J11_PreBookingWhileNotBookedThenTheTimelineItsFiltersANutshellAndTheBabysDays()
    {
        // Not booked yet, at a unit that takes pre-booking questionnaires: the upcoming appointments, and the questionnaire, answered.
        var record = phone.Server(s => s.Records[Pregnancy]);
        // The questionnaire form is kept so the finally block can put it back after the test saves
        // an answer into it.
        var form = phone.Server(_ => record.Registration!.DIGViewModel);
        // Enabling pre-booking at the care location and marking the record as not booked is what
        // brings the pre-booking view onto the care plan.
        phone.Server(_ => (record.Preferences!.CareLocationPreferences.MatNotesPrebookingEnabled, record.Booked) = (true, false));
        try
        {
            await phone.StartAsync();
            await phone.SignInAsync();
            await phone.WaitForAsync(() => phone.Screen.Read("ShowPreBooking") is true, "pre-booking");
            // Only appointments at or after the current time are listed.
            Assert.Equal(phone.Server(_ => record.Appointments.Count(a => a.DatetimeUtc >= DateTime.UtcNow)), ((System.Collections.ICollection)phone.Screen.Read("Appointments")!).Count);
            // The cancelled one reads cancelled, as on the timeline.
            var cancelled = phone.Server(_ => record.Appointments.Single(a => a.Status == "Cancelled").NoteSessionID);
            // The cancelled appointment's caption starts with the upper-case cancelled label and a
            // colon.
            Assert.StartsWith($"{AppResources.CancelledLabelUpperCase}: ", ((IEnumerable<Models.Timeline.AppointmentDisplayModel>)phone.Screen.Read("Appointments")!).Single(a => a.Appointment.NoteSessionID == cancelled).Caption);

            // The questionnaire needs the network.
            await phone.RunAsync("offline", "tap NavigateToPreBookingQuestionnairePageCommand");
            Assert.StartsWith(AppResources.GeneralOfflineWarning, phone.Screen.PopupText);
            await phone.RunAsync("back", "online", "tap NavigateToPreBookingQuestionnairePageCommand");
            // The sixth field already holds the seeded answer, which shows the questionnaire
            // loaded its saved values.
            await phone.WaitForAsync(() => phone.Screen.Top == "PreBookingModifyPage" && phone.Screen.Read("DigFields[5].Value") is "Teacher", "the questionnaire");
            await phone.RunAsync("type DigFields[5].Value Head teacher", "tap SaveCommand");
            await phone.ShownAsync("CarePlanPage");
            // The server's form, serialised to JSON, must now contain the new answer.
            Assert.Contains("Head teacher", phone.Server(_ => Newtonsoft.Json.JsonConvert.SerializeObject(record.Registration!.DIGViewModel)));
        }
        finally
        {
            // Switches pre-booking off again, marks the record booked and puts the original form
            // back.
            phone.Server(_ => (record.Preferences!.CareLocationPreferences.MatNotesPrebookingEnabled, record.Booked, record.Registration!.DIGViewModel) = (false, true, form));
        }

        // The earlier pregnancy: its weeks, and its baby's days with his diary.
        await ChooseRecordAsync(OldPregnancy, "CarePlanPage");
        await CarePlanShownAsync();
        // EntryNumberKey is read by reflection because the entries are read back as plain objects.
        int[] Weeks() => ((IEnumerable<object>)phone.Screen.Read("TimelineModel.Entries")!).Select(e => (int)e.GetType().GetProperty("EntryNumberKey")!.GetValue(e)!).ToArray();
        // The earlier pregnancy's timeline holds only weeks 39 and 40.
        Assert.Equal([39, 40], Weeks());
        await phone.WaitForAsync(() => phone.Screen.Read("BabyTimelines[0].TimelineModel.Entries[0].BabyDiaryEntries[0].DiaryText") is "Alfie had his first cuddle with Mum.", "Alfie's diary");
        Assert.Equal("Alfie", phone.Screen.Read("BabyTimelines[0].Title"));

        // Booked now: this pregnancy's weeks, filtered to those with appointments, and one in a nutshell.
        await ChooseRecordAsync(Pregnancy, "CarePlanPage");
        await CarePlanShownAsync();
        // Enumerable.Range(12, 13) is weeks 12 through 24.
        Assert.Equal(Enumerable.Range(12, 13), Weeks());
        // The first filter narrows the weeks to the five listed. Tapping it again clears the
        // filter before the first entry's nutshell is opened.
        await phone.RunAsync($"tap ToggleFilterCommand TimelineFilters[0]");
        Assert.Equal([12, 16, 20, 21, 24], Weeks());
        await phone.RunAsync($"tap ToggleFilterCommand TimelineFilters[0]", "tap ViewNutshellCommand TimelineModel.Entries[0]");
        await phone.ShownAsync("NutshellPage");
        await phone.WaitForAsync(() => (string?)phone.Screen.Read("Overview.Title") == "Week 12", "week 12 in a nutshell");
    }

    [Fact]
    public async Task J12_AnAppointmentOpensFromTheTimelineAndTakesItsUrinalysisAndBloodPressureReadingWhenDue()
    {
        // The appointment is the server's own object; its original time is kept in due so it can
        // be restored.
        var appointment = phone.Server(s => s.Records[Pregnancy].Appointments.Single(a => a.NoteSessionID == new Guid("77777777-7777-7777-7777-777777777703")));
        var due = appointment.DatetimeUtc;
        await phone.StartAsync();
        await phone.SignInAsync();
        await CarePlanShownAsync();
        // press finds an entry by its label text, which joins the caption prefix, the readable
        // date, the week and the event name with no separators between the last parts.
        var caption = $"Label_Caption_Appointment {appointment.DateReadable}Week 20Anomaly scan";
        try
        {
            // Days away, the reading is not taken yet.
            await phone.RunAsync($"press {caption}");
            await phone.WaitForAsync(() => phone.Screen.Top == "AppointmentDetailPage" && phone.Screen.Read("Appointment.Reason") is "20-week check", "the appointment");
            // While the appointment is days away, the label shows the waiting text and
            // AddRecordingCommand leaves the page where it is.
            Assert.Equal(appointment.BloodPressureUrinalysisPromptWaitingText, phone.Screen.Read("RecordingLabel"));
            await phone.RunAsync("tap AddRecordingCommand");
            Assert.Equal("AppointmentDetailPage", phone.Screen.Top);

            // Ten minutes before it: the reading, a systolic pressure out of range refused, then sent.
            phone.Server(_ => appointment.DatetimeUtc = DateTime.UtcNow.AddMinutes(10));
            // The detail page is left and opened again, so it is loaded after the time change.
            await phone.RunAsync("tap BackCommand", $"press {caption}");
            await phone.WaitForAsync(() => phone.Screen.Read("RecordingLabel") is string label && label == AppResources.AddUrianalysisAndBloodPressureRecording, "the reading offered");
            await phone.RunAsync("tap AddRecordingCommand");
            await phone.WaitForAsync(() => phone.Screen.Top == "AddUrinalysisAndBPRecordingPage" && phone.Screen.Read("DigFields") is System.Collections.ICollection { Count: > 0 }, "the reading");
            await phone.RunAsync("type DigFields[1].Value 20", "type DigFields[2].Value 80", "tap SaveCommand");
            // A systolic reading of 20 is marked invalid and the page stays open; the reading is
            // sent once 120 replaces it.
            Assert.Equal(false, phone.Screen.Read("DigFields[1].IsValid"));
            await phone.RunAsync("type DigFields[1].Value 120", "tap SaveCommand");
            await phone.WaitForAsync(() => phone.Screen.Top == "AppointmentDetailPage" && phone.Screen.Read("RecordingLabel") is string label && label == AppResources.ViewUrianalysisAndBloodPressureRecording, "the reading sent");
            // The server now holds a reading keyed by the appointment's moved time.
            Assert.True(phone.Server(s => s.Records[Pregnancy].BpUrinalysis.Any(r => r.AppointmentDateTimeUTC == appointment.DatetimeUtc)));
        }
        finally
        {
            // Readings are removed while the appointment still has its moved time, since they are
            // matched on it; only then is the original time put back.
            phone.Server(s => s.Records[Pregnancy].BpUrinalysis.RemoveAll(r => r.AppointmentDateTimeUTC == appointment.DatetimeUtc));
            phone.Server(_ => appointment.DatetimeUtc = due);
        }
    }

    [Fact]
    public async Task J13_AHomeBloodPressureReadingFromTheTimelineShowsItsResultThenItsListOfReadings()
    {
        await phone.StartAsync();
        await phone.SignInAsync();
        await CarePlanShownAsync();
        // The readings are copied so the finally block can replace the list with the seeded two.
        var recordings = phone.Server(s => s.Records[Pregnancy].Hypertensive!.Recordings!.ToList());
        try
        {
            // An event that has happened opens with its details, as a likely one does.
            await phone.RunAsync("press Label_Caption_Blood testsWeek 12Dating scan");
            await phone.WaitForAsync(() => phone.Screen.Top == "EventDetailPage" && phone.Screen.Read("IsEventVisible") is true, "the past event");
            Assert.Equal("Blood tests offered to every pregnant woman.", phone.Screen.Read("EventTypeMetadata.Description"));
            await phone.RunAsync("tap BackCommand");
            await phone.ShownAsync("CarePlanPage");

            await phone.RunAsync("press Label_Caption_Home blood pressureWeek 20Anomaly scan");
            // The home blood pressure event starts with two seeded readings.
            await phone.WaitForAsync(() => phone.Screen.Top == "EventDetailPage" && phone.Screen.Read("BloodPressureRecordings") is System.Collections.ICollection { Count: 2 }, "the event");
            await phone.RunAsync("tap AddRecordingCommand");
            await phone.WaitForAsync(() => phone.Screen.Top == "AddRecordingPage" && phone.Screen.Read("DigFields") is System.Collections.ICollection { Count: > 0 }, "the reading");

            // The diastolic pressure left out: the reading is not sent.
            await phone.RunAsync("type DigFields[1].Value 150", "tap SaveCommand");
            Assert.Equal((false, "AddRecordingPage"), (phone.Screen.Read("DigFields[2].IsValid"), phone.Screen.Top));
            await phone.RunAsync("type DigFields[2].Value 95", "tap SaveCommand");
            // 150 over 95 is sent, but the reply comes back as a warning popup saying it is
            // outside the expected range.
            await phone.ShownAsync("HealthRecordingPopup");
            Assert.Equal($"{AppResources.HealthRecordingWarningTitle} / Your reading is outside the expected range. Please contact your maternity unit. / [{AppResources.Close}]", phone.Screen.PopupText);

            await phone.RunAsync("tap CloseCommand");
            // Closing the warning returns to the event, which now lists three readings.
            await phone.WaitForAsync(() => phone.Screen.Top == "EventDetailPage" && phone.Screen.Read("BloodPressureRecordings") is System.Collections.ICollection { Count: 3 }, "the new reading listed");
        }
        finally
        {
            // Puts back the copied readings, dropping the one this test added.
            phone.Server(s => s.Records[Pregnancy].Hypertensive!.Recordings = recordings);
        }
    }

    [Fact]
    public async Task J14_AWeeksDiaryEntryIsWrittenWithAPhotoAndTheBabyDiarysPictureAndVideoOpen()
    {
        await phone.StartAsync();
        await phone.SignInAsync();
        await CarePlanShownAsync();
        // The bytes of the seeded week 12 photo serve as the camera's picture for week 13.
        var photo = phone.Server(s => s.Records[Pregnancy].Images.Single(image => image.EntryNumberKey == 12).ImageData);
        try
        {
            // The diary opens from week 13's diary label on the timeline.
            await phone.RunAsync("press Label_DiaryEntry_13");
            await phone.WaitForAsync(() => phone.Screen.Top == "DiaryPage" && phone.Screen.Read("Busy") is false, "week 13's diary");

            // The camera closed without a photo: nothing changes; then a photo, cropped, is the week's photo.
            await phone.RunAsync("tap ShowOptionsCommand", "tap SelectCommand SourceItems[0]");
            Assert.Equal((false, "DiaryPage"), (phone.Screen.Read("HasImage"), phone.Screen.Top));
            // Phone.PictureFile is pointed at the written file before the camera is asked again,
            // so this time a photo comes back.
            File.WriteAllBytes(Phone.PictureFile = Path.Combine(Phone.AppDataFolder, "camera.png"), photo);
            await phone.RunAsync("tap ShowOptionsCommand", "tap SelectCommand SourceItems[0]");
            await phone.ShownAsync("ImageCropPopup");
            await phone.RunAsync("press ConfirmButton");
            await phone.WaitForAsync(() => phone.Screen.Read("HasImage") is true, "the photo");
            // The crop is confirmed as offered, and week 13's image on the server equals the bytes
            // written.
            Assert.Equal(photo, phone.Server(s => s.Records[Pregnancy].Images.Single(image => image.EntryNumberKey == 13).ImageData));

            await phone.RunAsync("tap EditDiaryEntryCommand", "type Text Heard the heartbeat.", "tap ConfirmCommand");
            await phone.WaitForAsync(() => phone.Screen.Read("DiaryEntry") is "Heard the heartbeat.", "the diary entry");
            Assert.Equal("Heard the heartbeat.", phone.Server(s => s.Records[Pregnancy].DiaryEntries.Single(entry => entry.EntryNumberKey == 13).DiaryEntry));

            // Back on the timeline, the week shows its diary entry and photo.
            await phone.RunAsync("tap BackCommand");
            // Entries[1] is week 13, the entry after week 12 at the top of the timeline.
            await phone.WaitForAsync(() => phone.Screen.Read("TimelineModel.Entries[1].ShowDiaryEntry") is true && phone.Screen.Read("TimelineModel.Entries[1].ShowImage") is true, "week 13 with its diary");
        }
        finally
        {
            // Clears PictureFile and removes week 13's image and diary entry from the server,
            // leaving the seeded state for later tests.
            Phone.PictureFile = null;
            phone.Server(s => s.Records[Pregnancy].Images.RemoveAll(image => image.EntryNumberKey == 13));
            phone.Server(s => s.Records[Pregnancy].DiaryEntries.RemoveAll(entry => entry.EntryNumberKey == 13));
        }

        // The baby diary: a day's picture, then a day's picture and video, the video chosen by its thumbnail and played.
        await ChooseRecordAsync(BabyDiary, "CarePlanPage");
        await CarePlanShownAsync();
        await phone.RunAsync("tap ViewBabyDiaryTopImageCommand TimelineModel.Entries[0].BabyDiaryEntries[0]");
        // The picture counts as shown once ImagePage's path names an existing file under the temp
        // folder.
        await phone.WaitForAsync(() => phone.Screen.Top == "ImagePage" && phone.Screen.Read("ImagePath") is string path && File.Exists(Path.Combine(Path.GetTempPath(), path)), "the picture");
        await phone.RunAsync("tap CancelCommand");
        await phone.ShownAsync("CarePlanPage");
        await phone.RunAsync("tap ViewBabyDiaryLeftImageCommand TimelineModel.Entries[1].BabyDiaryEntries[0]");
        await phone.ShownAsync("ImagePage");
        // The second thumbnail is chosen before the player is opened.
        await phone.RunAsync("tap SelectThumbnailCommand BabyDiaryImageThumbnails[1]", "tap OpenVideoPlayerCommand");
        await phone.WaitForAsync(() => phone.Screen.Top == "VideoPlayerPage" && phone.Screen.Read("Busy") is false, "the video");
        // The player streams from the baby diary video download route for this record.
        Assert.StartsWith($"{phone.BaseUrl}api/BabyDiaryApi/DownloadVideo/{BabyDiary}", (string?)phone.Screen.Read("VideoStreamUrl"));
    }

    [Fact]
    public async Task J15_AWeeksRecommendedReadingListsItsLeafletsAndOpensOne()
    {
        await phone.StartAsync();
        await phone.SignInAsync();
        await CarePlanShownAsync();
        await phone.RunAsync("press Label_Reading_12");
        await phone.WaitForAsync(() => phone.Screen.Top == "RecommendedReadingPage" && phone.Screen.Read("RecommendedReading.Items") is System.Collections.ICollection { Count: > 0 }, "the reading");
        // The header joins the week's event name and its week.
        Assert.Equal("Dating scan Week 12", phone.Screen.Read("RecommendedReading.Header"));

        // A leaflet needs the network.
        await phone.RunAsync("offline", "tap OpenLeafletCommand RecommendedReading.Items[0].IdString");
        Assert.StartsWith(AppResources.GeneralOfflineWarning, phone.Screen.PopupText);
        await phone.RunAsync("back", "online", "tap OpenLeafletCommand RecommendedReading.Items[0].IdString");
        // The leaflet counts as opened when the last address the browser opened equals the item's
        // Url.
        await phone.WaitForAsync(() => Phone.Browser.Opened.LastOrDefault()?.ToString() == (string?)phone.Screen.Read("RecommendedReading.Items[0].Url"), "the leaflet in the browser");

        // The week's chart, a PDF on the server, opens in the viewer.
        Assert.Equal("Fetal growth chart", phone.Screen.Read("RecommendedReading.Items[1].Title"));
        // The second item opens in PdfViewerPage rather than the browser, and counts as loaded
        // once its stream holds bytes.
        await phone.RunAsync("tap OpenLeafletCommand RecommendedReading.Items[1].IdString");
        await phone.ShownAsync("PdfViewerPage");
        await phone.WaitForAsync(() => phone.Screen.Read("PdfDocumentStream") is Stream { Length: > 0 }, "the chart");
    }

    [Fact]
    public async Task J21_ACareRecordIsAddedByItsPhraseChosenThenHidden()
    {
        await phone.StartAsync();
        await phone.SignInAsync();
        await CarePlanShownAsync();
        // The invite is captured so the finally block can mark it unused again.
        var invite = phone.Server(s => s.Invites.Single(i => i.Id == new Guid("66666666-6666-6666-6666-666666666662")));
        try
        {
            await OpenFromFlyoutAsync("AddCareRecordPage");
            await phone.ShownAsync("AddCareRecordPage");

            // A phrase no invite has is refused.
            await phone.RunAsync("type ActivationPhrase red river", "tap NextCommand");
            await phone.WaitForAsync(() => phone.Screen.Read("ErrorText") is string error && error == AppResources.CareRecordAddActivationFailure, "the phrase refused");

            await phone.RunAsync("type ActivationPhrase green river", "tap NextCommand");
            await phone.ShownAsync("VerifyNumberPage");
            // The code typed is the invite's own, read from the server.
            await phone.RunAsync($"type Code {phone.Server(_ => invite.Code)}", "tap NextCommand");

            // The popup offers the records the invite added; the one chosen opens.
            await phone.WaitForAsync(() => phone.Screen.Top == "CareRecordSelectPopup" && phone.Screen.Read("CareRecords") is System.Collections.ICollection { Count: 2 }, "the new records");
            // The ids are sorted before comparing, so the order in the popup does not matter.
            Assert.Equal([NewPregnancy, NewBabyDiary], ((IEnumerable<CareRecordModel>)phone.Screen.Read("CareRecords")!).Select(r => r.Id).Order());
            await phone.RunAsync($"tap SelectCareRecordCommand CareRecords[{Index<CareRecordModel>("CareRecords", r => r.Id == NewBabyDiary)}]");
            await phone.WaitForAsync(() => phone.Screen.Top == "CarePlanPage" && phone.Screen.Read("SelectedCareRecord") is CareRecordModel { Id: var id } && id == NewBabyDiary, "the new baby diary");
            // The flyout lists five records once both new ones are added.
            Assert.Equal(5, ((System.Collections.ICollection)phone.Screen.Read("CareRecords")!).Count);

            // The new pregnancy, closed, is hidden.
            await OpenFromFlyoutAsync("ManageCareRecordsPage");
            await phone.WaitForAsync(() => phone.Screen.Top == "ManageCareRecordsPage" && phone.Screen.Read("CareRecords") is System.Collections.ICollection { Count: 5 }, "the records to manage");
            await phone.RunAsync($"tap CareRecordVisibilityChangeCommand CareRecords[{Index<CareRecordModel>("CareRecords", r => r.Id == NewPregnancy)}]");
            // Hiding is checked first on the server's grant, then in the page's own list.
            await phone.WaitForAsync(() => phone.Server(s => Jane(s).Grants.Single(g => g.EntityId == NewPregnancy).IsHidden), "the record hidden on the server");
            Assert.True(((IEnumerable<CareRecordModel>)phone.Screen.Read("CareRecords")!).Single(r => r.Id == NewPregnancy).IsHidden);
            await phone.RunAsync("tap BackCommand");
            // Back on the care plan, the flyout lists four records, the hidden one left out.
            await phone.WaitForAsync(() => phone.Screen.Top == "CarePlanPage" && phone.Screen.Read("CareRecords") is System.Collections.ICollection { Count: 4 }, "the flyout without it");
        }
        finally
        {
            // Marks the invite unused and removes both new grants, so the invite can be redeemed
            // again.
            phone.Server(s =>
            {
                invite.Used = false;
                Jane(s).Grants.RemoveAll(g => g.EntityId == NewPregnancy || g.EntityId == NewBabyDiary);
            });
        }
    }
}
