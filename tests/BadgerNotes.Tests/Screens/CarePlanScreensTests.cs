/*
 * Drives the care plan's view models directly, resolved from the screens fixture after a reset and
 * sign-in, and checks what they decide against the fixture's seeded records. LoadTimelineAsync
 * sets a timeline's type and ids before loading it, and Shown reduces it to the entry numbers on
 * view. The tests toggle filters, switch network access off, open the recording popup over a host
 * page, or change the shared pregnancy record under a lock before reloading. Changes to the
 * phone's network or the shared record are undone in finally blocks.
 */
using BadgerNotes.Device;
using BadgerNotes.Enums;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Models.Timeline;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels;
using BadgerNotes.ViewModels.Popups;
using BadgerNotes.Views;
using BadgerNotes.Views.Popups;
using Microsoft.Maui.Networking;
using Mopups.Services;
using Priderel.PatientPortal.ServiceModels.Core;
using Priderel.PatientPortal.ServiceModels.Timeline;
using Prism.Navigation;
using static BadgerNotes.Tests.Server.PortalFixture;

namespace BadgerNotes.Tests.Screens;

/// <summary>
/// The rules the care plan's view models decide (area 4): which timeline entries each filter
/// shows and the baby diary's days on a baby's timeline, the stored timeline shown offline, the
/// recording result shown by its severity, and pre-booking shown only while the care location takes
/// it and the record is not booked (the jobs themselves: Jobs/CarePlanJobTests).
/// </summary>
[Collection(ScreensCollection.Name)]
public class CarePlanScreensTests(ScreensFixture screens)
{
    /// <summary>A page the tested popup opens over.</summary>
    public sealed class HostPage : ContentPage;

    /// <summary>
    /// Registers the host page and the recording popup for navigation, then resets and signs in,
    /// and opens the host inside a NavigationPage so the popup has a page to open over.
    /// </summary>
    private async Task OpenHostAsync()
    {
        screens.Register(r =>
        {
            r.RegisterForNavigation<HostPage>();
            r.RegisterForNavigation<HealthRecordingPopup, HealthRecordingPopupViewModel>();
        });
        await screens.ResetAsync();
        await screens.SignInAsync();
        await screens.NavigateAsync("/NavigationPage/HostPage");
    }

    private static async Task Until(Func<bool> condition)
    {
        for (var i = 0; i < 200 && !condition(); i++)
            await Task.Delay(50);
        Assert.True(condition());
    }

    private async Task<TimelineViewModel> LoadTimelineAsync(TimelineType type, Guid pregnancy, Guid baby = default)
    {
        // Type and ids are set before LoadTimelineAsync; baby stays Guid.Empty for a pregnancy
        // timeline.
        var timeline = screens.Get<TimelineViewModel>();
        (timeline.TimelineType, timeline.PregnancyEntityId, timeline.BabyEntityId) = (type, pregnancy, baby);
        await timeline.LoadTimelineAsync();
        return timeline;
    }

    /// <summary>
    /// The EntryNumberKey of each entry now shown, in order.
    /// </summary>
    private static int[] Shown(TimelineViewModel timeline) => timeline.TimelineModel.Entries.Select(entry => entry.EntryNumberKey).ToArray();

    [Fact]
    public async Task EachFilterShowsTheEntriesWithWhatItSelectsAndABabysDaysShowItsDiary()
    {
        await screens.ResetAsync();
        await screens.SignInAsync();
        var timeline = await LoadTimelineAsync(TimelineType.PregPlanner, Pregnancy);
        // The pregnancy planner offers filters.
        Assert.True(timeline.AreFiltersVisible);

        // Single fails if the filters lack this entry type or hold it twice.
        TimelineFilter Filter(TimelineEntryItemType type) => timeline.TimelineFilters.Single(filter => filter.TimelineEntryItemType == type);
        var (appointments, reading, diary) = (Filter(TimelineEntryItemType.Appointment), Filter(TimelineEntryItemType.RecommendedReading), Filter(TimelineEntryItemType.DiaryEntry));
        // Only appointments selected: the first entry shows appointments and none of the other
        // sections.
        timeline.ToggleFilterCommand.Execute(appointments);
        // A shown entry shows only what the filters select, and tells its view of each section that changes.
        var week12 = timeline.TimelineModel.Entries[0];
        Assert.Equal((true, false, false, false), (week12.ShowAppointments, week12.ShowDiaryEntry, week12.ShowRecommendedReading, week12.ShowLikelyEvents));
        // Records each PropertyChanged name the entry raises when its filter changes; only
        // ShowBabyDiaryEntries is checked among them.
        var raised = new List<string?>();
        week12.PropertyChanged += (_, e) => raised.Add(e.PropertyName);
        timeline.ToggleFilterCommand.Execute(appointments);
        Assert.Contains(nameof(week12.ShowBabyDiaryEntries), raised);
        timeline.ToggleFilterCommand.Execute(reading);
        // With only reading selected, entry 12 alone matches.
        Assert.Equal([12], Shown(timeline));
        timeline.ToggleFilterCommand.Execute(diary);
        // Adding diary widens the result to entries 12 and 16, so the selected filters combine
        // with either-or.
        Assert.Equal([12, 16], Shown(timeline));
        // Entry 12 shows both selected sections and its image.
        Assert.Equal((true, true, true), (week12.ShowRecommendedReading, week12.ShowDiaryEntry, week12.ShowImage));
        Assert.False(timeline.ShowNoFilterResultsMessage);
        timeline.ToggleFilterCommand.Execute(reading);
        timeline.ToggleFilterCommand.Execute(diary);
        // With every filter off again all 13 entries show, so no selection means no filtering.
        Assert.Equal(13, Shown(timeline).Length);

        var earlier = await LoadTimelineAsync(TimelineType.PregPlanner, OldPregnancy);
        earlier.ToggleFilterCommand.Execute(earlier.TimelineFilters.Single(filter => filter.TimelineEntryItemType == TimelineEntryItemType.RecommendedReading));
        // The older pregnancy has no recommended reading, so the filtered list is empty and the
        // no-results message shows.
        Assert.Empty(Shown(earlier));
        Assert.True(earlier.ShowNoFilterResultsMessage);

        // A baby's days carry the entries of the baby's diary, with their pictures.
        var alfie = await LoadTimelineAsync(TimelineType.Baby, OldPregnancy, Baby);
        // A baby timeline takes the older pregnancy's id and the baby's id, and offers no filters.
        Assert.False(alfie.AreFiltersVisible);
        // Each day becomes an array of its diary texts: one entry on each of the first two days
        // and none on the third.
        var days = alfie.TimelineModel.Entries.Select(day => day.BabyDiaryEntries.Select(entry => entry.DiaryText).ToArray()).ToArray();
        Assert.Equal([["Alfie had his first cuddle with Mum."], ["First bath on the unit."], []], days);
        var cuddle = alfie.TimelineModel.Entries[0].BabyDiaryEntries.Single();
        // The first day's entry shows its picture in the top slot.
        Assert.True(cuddle.ShowTopImage);
        Assert.NotNull(cuddle.TopImage.Source);
        var bath = alfie.TimelineModel.Entries[1].BabyDiaryEntries.Single();
        // The second day's entry puts an image bottom left and a video bottom right.
        Assert.Equal((BabyDiaryMediaType.Image, BabyDiaryMediaType.Video), (bath.BottomLeftImage.Type, bath.BottomRightImage.Type));
    }

    [Fact]
    public async Task OfflineTheTimelineStoredOnThePhoneIsShownAndOneNeverStoredIsAnError()
    {
        await screens.ResetAsync();
        await screens.SignInAsync();
        // The online load comes first and stores this pregnancy's timeline on the phone for the
        // offline load.
        var online = await LoadTimelineAsync(TimelineType.PregPlanner, Pregnancy);
        // Network access is cut; the finally turns it back on so later tests in the shared
        // collection are not left offline.
        Phone.Connectivity.NetworkAccess = NetworkAccess.None;
        try
        {
            var offline = await LoadTimelineAsync(TimelineType.PregPlanner, Pregnancy);
            Assert.False(offline.HasError);
            // Offline, the stored timeline shows the same entries as online, still with the first
            // entry's image.
            Assert.Equal(Shown(online), Shown(offline));
            Assert.True(offline.TimelineModel.Entries[0].ShowImage);

            var neverStored = await LoadTimelineAsync(TimelineType.PregPlanner, OldPregnancy);
            // The older pregnancy was never loaded since the reset, so offline there is nothing
            // stored: an error, and no timeline shown.
            Assert.True(neverStored.HasError);
            Assert.False(neverStored.IsTimelineVisible);
        }
        finally
        {
            Phone.Connectivity.NetworkAccess = NetworkAccess.Internet;
        }
    }

    [Fact]
    public async Task TheRecordingResultIsShownByItsSeverity()
    {
        await OpenHostAsync();
        // Each row pairs a severity with the expected title and the app resource keys of its
        // colour and glyph.
        foreach (var (severity, title, colour, glyph) in new[]
        {
            (Severity.Severe, AppResources.HealthRecordingSevereTitle, "SevereWarning", "ExclamationCircle"),
            (Severity.OK, AppResources.HealthRecordingSavedTitle, "Info", "InfoCircle"),
        })
        {
            // Opens the popup with the severity and the message as navigation parameters.
            await screens.NavigateAsync("HealthRecordingPopup", new NavigationParameters { { "recordingResponseSeverity", severity }, { "recordingResponseMessagey", "Call your unit." } });
            var result = screens.TopViewModel<HealthRecordingPopupViewModel>();
            // Colour and glyph are compared with the app's resource objects, cast to object so
            // both tuples have the same types.
            Assert.Equal((title, "Call your unit.", Application.Current!.Resources[colour], Application.Current.Resources[glyph]),
                (result.SeverityTitle, result.Message, (object)result.SeverityColor, (object)result.SeverityImage));
            // Closes the popup without animation before the next severity opens.
            await MopupService.Instance.PopAllAsync(false);
        }
    }

    [Fact]
    public async Task PreBookingIsShownOnlyWhileTheCareLocationTakesItAndTheRecordIsNotBooked()
    {
        await screens.ResetAsync();
        await screens.SignInAsync();
        // Sets pre-booking, booking and DigIsReadOnly on the seeded pregnancy record under a lock
        // on the shared state, then reloads the care plan.
        async Task<CarePlanPageViewModel> CarePlan(bool preBookingEnabled, bool booked, bool questionnaireSent = false)
        {
            lock (screens.State)
            {
                var record = screens.State.Records[Pregnancy];
                (record.Preferences!.CareLocationPreferences.MatNotesPrebookingEnabled, record.Booked, record.Registration!.DigIsReadOnly) = (preBookingEnabled, booked, questionnaireSent);
            }
            // Read the preferences and booking again, as after the refresh interval.
            screens.Get<IAppInstanceService>().LastRefreshedUtc.Clear();
            // A view model resolved after the change and navigated to with the pregnancy id and
            // the maternity notes type.
            var carePlan = screens.Get<CarePlanPageViewModel>();
            await carePlan.OnNavigatedToAsync(new NavigationParameters { { "selectedEntityId", Pregnancy }, { "careRecordType", CareRecordType.MaternityNotes } });
            return carePlan;
        }

        try
        {
            var preBooking = await CarePlan(preBookingEnabled: true, booked: false);
            // Pre-booking enabled and not booked: pre-booking and the questionnaire link show,
            // while the timeline and the disabled message do not.
            Assert.Equal((true, false, true, false), (preBooking.ShowPreBooking, preBooking.ShowTimeline, preBooking.ShowQuestionnaireLink, preBooking.ShowPreBookingDisabledMessage));
            // The final appointment is flagged IsLastItem.
            Assert.True(preBooking.Appointments.Last().IsLastItem);

            var sent = await CarePlan(preBookingEnabled: true, booked: false, questionnaireSent: true);
            // With the questionnaire already sent, pre-booking still shows, but the link is
            // replaced by the disabled message.
            Assert.Equal((true, false, true), (sent.ShowPreBooking, sent.ShowQuestionnaireLink, sent.ShowPreBookingDisabledMessage));

            // Booked, or pre-booking switched off: the timeline shows instead of pre-booking.
            foreach (var (enabled, booked) in new[] { (true, true), (false, false) })
            {
                var carePlan = await CarePlan(enabled, booked);
                Assert.Equal((false, true), (carePlan.ShowPreBooking, carePlan.ShowTimeline));
            }
        }
        finally
        {
            lock (screens.State)
            {
                // Puts back the seeded values: pre-booking off, booked, and questionnaire not
                // sent.
                var record = screens.State.Records[Pregnancy];
                (record.Preferences!.CareLocationPreferences.MatNotesPrebookingEnabled, record.Booked, record.Registration!.DigIsReadOnly) = (false, true, false);
            }
        }
    }
}
