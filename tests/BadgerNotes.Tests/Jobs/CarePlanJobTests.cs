using BadgerNotes.Device;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Tests.Start;
using Microsoft.Maui.Networking;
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
    private static readonly Guid Pregnancy = new("22222222-2222-2222-2222-222222222221"), OldPregnancy = new("22222222-2222-2222-2222-222222222220"),
        BabyDiary = new("44444444-4444-4444-4444-444444444441"), NewPregnancy = new("22222222-2222-2222-2222-222222222222"), NewBabyDiary = new("44444444-4444-4444-4444-444444444442");

    private T Server<T>(Func<State, T> read)
    {
        lock (phone.State) return read(phone.State);
    }

    private void Server(Action<State> change)
    {
        lock (phone.State) change(phone.State);
    }

    private static Account Jane(State s) => s.ByEmail(PhoneAppFixture.Jane)!;

    /// <summary>The index of the first item of a bound list that matches.</summary>
    private int Index<T>(string list, Func<T, bool> match) => ((IEnumerable<object>)phone.Screen.Read(list)!).Cast<T>().ToList().FindIndex(item => match(item));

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
        await phone.RunAsync($"tap NavigateToCareRecordCommand CareRecords[{Index<CareRecordModel>("CareRecords", r => r.Id == entityId)}]");
        await phone.WaitForAsync(() => phone.Screen.Top == page && phone.Screen.Read("SelectedCareRecord") is CareRecordModel r && r.Id == entityId, page);
    }

    private async Task OpenFromFlyoutAsync(string page) =>
        await phone.RunAsync($"tap NavigateToFlyoutRouteCommand FlyoutNavigationItems[{Index<FlyoutNavigationItem>("FlyoutNavigationItems", i => i.AutomationId == page)}]");

    private async Task CarePlanShownAsync() => await phone.WaitForAsync(() => phone.Screen.Top == "CarePlanPage" && phone.Screen.Read("TimelineModel.Entries") is System.Collections.ICollection { Count: > 0 }, "the timeline");

    [Fact]
    public async Task J10_TheFlyoutSwitchesRecordsEachWithItsTabsAndAUserWithoutRecordsSeesTheEmptyPages()
    {
        await phone.StartAsync();
        await phone.SignInAsync();
        await CarePlanShownAsync();
        Assert.Equal([AppResources.CarePlanPageTitle, "My record", "Conversations", "Library"], Tabs());
        await phone.RunAsync("tab Library");
        await phone.ShownAsync("LibraryPage");
        await phone.RunAsync("tab 0");

        await ChooseRecordAsync(BabyDiary, "CarePlanPage");
        Assert.Equal([AppResources.TimelinePageTitle, "Reports", "Library"], Tabs());

        // Adding a record needs the network: offline, the flyout says so.
        await phone.RunAsync("offline");
        await OpenFromFlyoutAsync("AddCareRecordPage");
        Assert.Equal(AppResources.CareRecordAddOfflineWarning, phone.Screen.PopupText?.Split(" / ")[0]);
        await phone.RunAsync("back", "online");

        var grants = Server(s => Jane(s).Grants.ToList());
        try
        {
            // No open record left: none is selected, and the page says so.
            Server(s => Jane(s).Grants.RemoveAll(g => s.Records[g.EntityId].IsOpen));
            await ChooseRecordAsync(OldPregnancy, "NoSelectedCareRecordPage");
            Assert.Equal(AppResources.NoOpenRecords, phone.Screen.Read("CareRecordsText"));

            // No record at all: no data, with the message.
            Server(s => Jane(s).Grants.Clear());
            await phone.RunAsync($"tap NavigateToCareRecordCommand CareRecords[0]");
            await phone.WaitForAsync(() => phone.Screen.Top == "NoDataPage" && (string?)phone.Screen.Read("Text") == AppResources.NoDataCareRecords, "no data");
        }
        finally
        {
            Server(s => Jane(s).Grants = grants);
        }
    }

    [Fact]
    public async Task J11_PreBookingWhileNotBookedThenTheTimelineItsFiltersANutshellAndTheBabysDays()
    {
        // Not booked yet, at a unit that takes pre-booking questionnaires: the questionnaire and the upcoming appointments.
        var record = Server(s => s.Records[Pregnancy]);
        Server(_ => (record.Preferences!.CareLocationPreferences.MatNotesPrebookingEnabled, record.Booked) = (true, false));
        try
        {
            await phone.StartAsync();
            await phone.SignInAsync();
            await phone.WaitForAsync(() => phone.Screen.Read("ShowPreBooking") is true, "pre-booking");
            Assert.Equal(Server(_ => record.Appointments.Count(a => a.DatetimeUtc >= DateTime.UtcNow)), ((System.Collections.ICollection)phone.Screen.Read("Appointments")!).Count);

            // The questionnaire needs the network.
            await phone.RunAsync("offline", "tap NavigateToPreBookingQuestionnairePageCommand");
            Assert.StartsWith(AppResources.GeneralOfflineWarning, phone.Screen.PopupText);
            await phone.RunAsync("back", "online", "tap NavigateToPreBookingQuestionnairePageCommand");
            await phone.WaitForAsync(() => phone.Screen.Top == "PreBookingModifyPage" && phone.Screen.Read("DigFields") is System.Collections.ICollection { Count: > 0 }, "the questionnaire");
            await phone.RunAsync("tap CancelCommand");
            await phone.ShownAsync("CarePlanPage");
        }
        finally
        {
            Server(_ => (record.Preferences!.CareLocationPreferences.MatNotesPrebookingEnabled, record.Booked) = (false, true));
        }

        // The earlier pregnancy: its weeks, and its baby's days with his diary.
        await ChooseRecordAsync(OldPregnancy, "CarePlanPage");
        await CarePlanShownAsync();
        int[] Weeks() => ((IEnumerable<object>)phone.Screen.Read("TimelineModel.Entries")!).Select(e => (int)e.GetType().GetProperty("EntryNumberKey")!.GetValue(e)!).ToArray();
        Assert.Equal([39, 40], Weeks());
        await phone.WaitForAsync(() => phone.Screen.Read("BabyTimelines[0].TimelineModel.Entries[0].BabyDiaryEntries[0].DiaryText") is "Alfie had his first cuddle with Mum.", "Alfie's diary");
        Assert.Equal("Alfie", phone.Screen.Read("BabyTimelines[0].Title"));

        // Booked now: this pregnancy's weeks, filtered to those with appointments, and one in a nutshell.
        await ChooseRecordAsync(Pregnancy, "CarePlanPage");
        await CarePlanShownAsync();
        Assert.Equal(Enumerable.Range(12, 13), Weeks());
        await phone.RunAsync($"tap ToggleFilterCommand TimelineFilters[0]");
        Assert.Equal([12, 16, 20, 21, 24], Weeks());
        await phone.RunAsync($"tap ToggleFilterCommand TimelineFilters[0]", "tap ViewNutshellCommand TimelineModel.Entries[0]");
        await phone.ShownAsync("NutshellPage");
        await phone.WaitForAsync(() => (string?)phone.Screen.Read("Overview.Title") == "Week 12", "week 12 in a nutshell");
    }
}
