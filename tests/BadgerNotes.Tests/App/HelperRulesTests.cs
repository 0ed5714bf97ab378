using BadgerNotes.Enums;
using BadgerNotes.Helpers;
using BadgerNotes.Resources.Strings;
using Priderel.PatientPortal.ServiceModels.Appointments;
using Priderel.PatientPortal.ServiceModels.Timeline;

namespace BadgerNotes.Tests.App;

public class HelperRulesTests
{
    [Fact]
    public void PinMustMatchThenHaveSixDigitsThenNotBeOneDigitOrInOrder()
    {
        // The match is checked first, so mismatched PINs of the wrong length report the mismatch.
        Assert.Equal(AppResources.PinNotMatch, PinHelper.HasError("135792", "135793"));
        Assert.Equal(AppResources.PinNotMatch, PinHelper.HasError("135", "1357"));
        Assert.Equal(AppResources.InvalidPinLength, PinHelper.HasError("13579", "13579"));
        Assert.Equal(AppResources.InvalidPinLength, PinHelper.HasError("1357924", "1357924"));
        // Sorted order counts, not only runs: "123579" and "112233" are ascending.
        foreach (var pin in new[] { "123456", "123579", "112233", "987654", "975310", "444444" })
            Assert.Equal(AppResources.InvalidPinComplexity, PinHelper.HasError(pin, pin));
        Assert.Equal("", PinHelper.HasError("135792", "135792"));
        Assert.Equal("", PinHelper.HasError("121212", "121212"));
    }

    [Fact]
    public void TimelineConvertMarksCurrentAndBirthWeekAndOrdersEachWeeksItems()
    {
        var now = DateTime.UtcNow;
        TimelineEntryModel Entry(int key, double startDay) => new(key, now.AddDays(startDay), now.AddDays(startDay + 7), $"{key}", null, "Week");
        var (past, current, future) = (Entry(1, -14), Entry(2, -3), Entry(3, 5));
        current.EntryStatus = "BirthWeek";
        current.DiaryEntryLastUpdatedOnUTC = current.ImageSavedOnUTC = now;
        current.AppointmentSummaries.Add(new AppointmentBaseModel(Guid.NewGuid(), now, "2024-03-05T14:30:00", "Cancelled", false, false));
        current.AppointmentSummaries.Add(new AppointmentBaseModel(Guid.NewGuid(), now, "2024-03-06T09:00:00", "Booked", false, false));
        var images = Enumerable.Range(0, 4).Select(_ => new BabyDiaryImageMetadata(Guid.NewGuid(), "")).ToList();
        current.BabyDiaryEntries = [new BabyDiaryEntry(now, "10:00", "Smiled", images, [new BabyDiaryVideoMetadata(Guid.NewGuid(), Guid.NewGuid(), "")])];
        current.ActualEventKeys.AddRange(["appointment", "ultrasound"]);
        current.PredictedEventKeys.Add("bloodtests");
        future.ImageSavedOnUTC = now;
        var model = new TimelineModel([past, current, future], timelineEventTypes: new()
        {
            ["ultrasound"] = new("Scan", "", "", ""),
            ["bloodtests"] = new("Bloods", "", "", "")
        });

        var display = TimelineHelper.Convert(model, false);

        Assert.Equal([false, true, false], display.Entries.Select(e => e.IsCurrentEntry));
        Assert.Equal([false, true, false], display.Entries.Select(e => e.IsBirthWeek));
        // Diary (which wins over the image), appointments, baby diary, actual then predicted events;
        // the "appointment" event key is not repeated.
        var items = display.Entries[1].Items;
        Assert.Equal([TimelineEntryItemType.DiaryEntry, TimelineEntryItemType.Appointment, TimelineEntryItemType.Appointment,
            TimelineEntryItemType.BabyDiary, TimelineEntryItemType.Ultrasound, TimelineEntryItemType.BloodTests], items.Select(i => i.Type));
        Assert.Equal($"{AppResources.CancelledLabelUpperCase}: {AppResources.Appointment} 05 March 2024", items[1].Caption);
        Assert.Equal($"{AppResources.Appointment} 06 March 2024", items[2].Caption);
        Assert.Equal([true, false], items.Skip(1).Take(2).Select(i => i.IsCancelled));
        // Pictures before the video; three shown and the rest counted.
        Assert.Equal(BabyDiaryMediaType.Video, items[3].Images.Last().Type);
        Assert.Equal("+2", items[3].RemainingImagesNumber);
        Assert.Equal(("Scan", true), (items[4].Caption, items[4].IsBooked));
        Assert.Equal(("Bloods", false, "bloodtests"), (items[5].Caption, items[5].IsBooked, items[5].LikelyEventKey));
        Assert.Equal(TimelineEntryItemType.ImageNoDiary, Assert.Single(display.Entries[2].Items).Type);

        // Any change to an entry marks it updated.
        past.ImageSavedOnUTC = now;
        Assert.Equal(1, Assert.Single(TimelineHelper.FindUpdatedEntries(display, TimelineHelper.Convert(model, false))).EntryNumberKey);

        // In a baby diary the current entry is the one with no descriptor, whatever its dates.
        future.EntryDescriptor = null;
        Assert.Equal([false, false, true], TimelineHelper.Convert(model, true).Entries.Select(e => e.IsCurrentEntry));
    }

    [Fact]
    public void DigSubGroupRulesJoinTheRegistrationRules()
    {
        Dictionary<string, bool> Hidden(string line, string value, Dictionary<string, string>? extra = null) =>
            DigHelpers.ShouldItemBeShown(line, value, extra).GroupBy(i => i.LineItemId).ToDictionary(g => g.Key, g => g.All(i => i.Hide));

        // Only "y" opens the next allergy group: 004's group row plus this app's rows for its lines.
        var yes = Hidden("lnAnyMoreAllergies1", "y");
        Assert.False(yes["grpAllergies2"]);
        Assert.False(yes["lnTypeOfAllergy2"]);
        // In group 2 the medication and substance lines stay hidden until their type is chosen.
        Assert.True(yes["lnMedicationAllergy2"] && yes["lnSubstanceAllergy2"]);
        Assert.All(Hidden("lnAnyMoreAllergies1", "Y").Values, Assert.True);
        Assert.False(Hidden("lnAnyMoreAllergies2", "y")["lnMedicationAllergy3"]);

        // "n" hides the father's items, "y" the partner's, no answer both.
        var extra = new Dictionary<string, string> { ["isInScotland"] = "false", ["employmentStatusBioFather"] = "Employed" };
        foreach (var (answer, father, partner) in new[] { ("n", true, false), ("y", false, true), ("", true, true) })
        {
            var hidden = Hidden("lnInRelationshipWithBioFather", answer, extra);
            Assert.Equal((father, father, partner), (hidden["lnFatherGPName"], hidden["lnFatherGPAddress3"], hidden["lnForenamePartner"]));
        }

        // A line with no sub-group rule gets 004's rules alone.
        Assert.Equal("lnTranslatorRequired", Assert.Single(DigHelpers.ShouldItemBeShown("lnPrimaryLanguage", "English")).LineItemId);
    }
}
