/*
 * Tests BaseDigEditorViewModel through a thin Editor subclass that hands the test its mapping, its
 * validity check and its draft id. A hand-built blood pressure form is mapped to fields, edited,
 * checked for sending, and written back into the same form objects. New editors given the same
 * draft id then reopen it, which shows that the snapshot repository keeps the edits until
 * FormHasChanges is cleared. Drafts are saved in the background, so the test polls the repository
 * with Until instead of reading it once.
 */
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup;
using Priderel.Shared.Mobile.Framework.CustomControls.EForms.Extensions;
using Priderel.Shared.Mobile.Framework.CustomControls.EForms.Models;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;

namespace BadgerNotes.Tests.Screens;

/// <summary>
/// The rules the form editors (conversations, recordings, notifications...) rest on, decided by
/// BaseDigEditorViewModel: how a server form becomes fields and goes back, when it may be sent,
/// and the draft kept on the phone.
/// </summary>
[Collection(ScreensCollection.Name)]
public class DigEditorTests(ScreensFixture screens)
{
    /// <summary>An editor as the pages derive it, with an id for its draft.</summary>
    public sealed class Editor(IBaseServiceContainer baseServiceContainer, ILogService logService, IAuthService authService,
        ISnapshotRepository snapshotRepository, IAnalyticsLogger analyticsLogger)
        : BaseDigEditorViewModel(baseServiceContainer, logService, authService, snapshotRepository, analyticsLogger)
    {
        /// <summary>
        /// Setter only: drafts are stored under this id, so editors given the same id share one
        /// draft.
        /// </summary>
        public string DraftId { set => DigAutoSaveEntityId = value; }
        public Task ShowAsync(DataItemGroupViewModel dig) => MapDigToEForm(dig);
        public void WriteBack(DataItemGroupViewModel dig) => MapEFormToDig(dig);
        public bool CanBeSent => IsFormValid();
    }

    /// <summary>
    /// Builds a new form on each call with one group: an info box, a required numeric line with
    /// range 50 to 250, a radio pick list with No preselected, and a hidden required notes line.
    /// </summary>
    private static DataItemGroupViewModel Reading() => new()
    {
        Groups =
        [
            new MaternityDIGGroup
            {
                Id = "Group1", Display = true, FormCaption = "Blood pressure",
                Kids =
                [
                    new MaternityDIGInfoBox { Id = "Info", Display = true, Title = "Before you start", Content = "<p>Sit still</p>" },
                    new MaternityDIGLine
                    {
                        Id = "LineSystolicBP", Display = true, Mandatory = true, FormCaption = "Systolic",
                        LineItems = [new MaternityDIGTextBox { Id = "SystolicBP", Display = true, NumericDetails = new() { NumberRange = { Min = 50, Max = 250 } } }]
                    },
                    new MaternityDIGLine
                    {
                        Id = "LineHeadache", Display = true, FormCaption = "Headache?",
                        LineItems = [new MaternityDIGPickList { Id = "Headache", Display = true, Style = "Radio", Choices = [new() { StoreString = "Y", DisplayString = "Yes" }, new() { StoreString = "N", DisplayString = "No", Selected = true }] }]
                    },
                    new MaternityDIGLine
                    {
                        Id = "LineNotes", Display = false, Mandatory = true, FormCaption = "Notes",
                        LineItems = [new MaternityDIGTextBox { Id = "Notes", Display = true }]
                    },
                ]
            }
        ]
    };

    [Fact]
    public async Task AFormIsShownCheckedWrittenBackAndKeptAsADraftUntilSaved()
    {
        var draftId = Guid.NewGuid().ToString();
        var editor = screens.Get<Editor>();
        // Each editor in this test gets the draft id before its form is shown.
        editor.DraftId = draftId;
        var reading = Reading();
        await editor.ShowAsync(reading);

        // One field per group heading, info box and line, in order: the heading's caption, the
        // info box text without its HTML tags, and for the picker its own Picklist as the value.
        Assert.Equal([(FieldType.SectionHeader, "Group1", (object?)"Blood pressure"), (FieldType.DigLabel, "Info", "Sit still"), (FieldType.DigNumeric, "LineSystolicBP", null),
                (FieldType.DigSinglePicker, "LineHeadache", editor.DigFields[3].Picklist), (FieldType.DigMultiText, "LineNotes", null)],
            editor.DigFields.Select(field => (field.FieldType, field.FieldName, (object?)field.Value)));
        var (systolic, headache) = (editor.DigFields[2], editor.DigFields[3]);
        // The number range becomes BaseLineValue and MaxValue, and the line's caption becomes the
        // guidance text.
        Assert.Equal(((int?)50, (int?)250, true, "Systolic"), (systolic.BaseLineValue, systolic.MaxValue, systolic.IsRequired, systolic.GuidanceText));
        // Each choice's StoreString becomes its ItemId, and the preselected No stays selected.
        Assert.Equal([("Y", false), ("N", true)], headache.Picklist.Cast<EditablePickerItemModel>().Select(choice => (choice.ItemId, choice.IsSelected)));
        // Display false on the notes line hides its field.
        Assert.False(editor.DigFields[4].IsVisible);
        Assert.False(editor.FormHasChanges);

        // A shown required line left empty stops the send and shows its warning; a hidden one does not.
        Assert.False(editor.CanBeSent);
        // The empty required systolic field is invalid, while the hidden notes field stays valid.
        Assert.Equal((false, true), (systolic.IsValid, editor.DigFields[4].IsValid));

        systolic.Value = 140;
        // CanBeSent reads each field's IsValid flag, so it turns false again as soon as the flag
        // is cleared.
        systolic.IsValid = true;
        // A new list with Yes selected replaces the picker's value.
        headache.Value = new List<EditablePickerItemModel> { new() { ItemId = "Y", ItemValue = "Yes", IsSelected = true }, new() { ItemId = "N", ItemValue = "No" } };
        Assert.True(editor.FormHasChanges);
        Assert.True(editor.CanBeSent);
        systolic.IsValid = false;
        Assert.False(editor.CanBeSent);

        // Writes back into the original form objects: the number as its string, and the picker's
        // selection, stored string, output text and each choice's Selected flag.
        editor.WriteBack(reading);
        var lines = reading.Groups[0].Kids.OfType<MaternityDIGLine>().ToList();
        Assert.Equal("140", lines[0].LineItems[0].StoredStringWorking);
        var pickList = (MaternityDIGPickList)lines[1].LineItems[0];
        Assert.Equal(("Y", "Y", "Yes", true, false), (pickList.Selection, pickList.StoredStringWorking, pickList.OutputString, pickList.Choices[0].Selected, pickList.Choices[1].Selected));

        // The edits come back on the next visit to the same form, until a save clears the changes.
        var snapshots = screens.Get<ISnapshotRepository>();
        // Reads the draft's values back as fields, or an empty list when no snapshot exists under
        // the editor's type name and this id.
        async Task<List<EFormFieldModel>> Draft() => await snapshots.GetSnapShotAsync(nameof(Editor), draftId) is { } draft
            ? (await snapshots.GetSnapShotValuesAsync(draft.SnapshotId)).Select(value => EFormsExtensions.ConvertByteArrayToEFormModelValue(value.FieldValue)).ToList() : [];
        async Task<int> DraftValues() => (await Draft()).Count;
        // Each edit rewrites the draft in the background: wait for the one holding both edits.
        await Until(async () => (await Draft()).Any(field => field.Value is IEnumerable<EditablePickerItemModel> choices && choices.Single(choice => choice.IsSelected).ItemId == "Y")
            && await DraftValues() == 2);
        // A second editor with the same id and a fresh form picks up both edits and reports
        // changes.
        var again = screens.Get<Editor>();
        again.DraftId = draftId;
        await again.ShowAsync(Reading());
        Assert.True(again.FormHasChanges);
        Assert.Equal("140", again.DigFields[2].Value?.ToString());
        Assert.Equal("Y", ((IEnumerable<EditablePickerItemModel>)again.DigFields[3].Value).Single(choice => choice.IsSelected).ItemId);

        // Clearing FormHasChanges, as a save does, empties the draft in the background.
        again.FormHasChanges = false;
        await Until(async () => await DraftValues() == 0);
        var afterSave = screens.Get<Editor>();
        afterSave.DraftId = draftId;
        // Read-only, every field is shown as a label carrying the written-back values: 140 and the
        // display text Yes.
        afterSave.IsDigReadonly = true;
        await afterSave.ShowAsync(reading);
        Assert.False(afterSave.FormHasChanges);
        Assert.Equal([FieldType.SectionHeader, FieldType.DigLabel, FieldType.DigLabel, FieldType.DigLabel, FieldType.DigLabel], afterSave.DigFields.Select(field => field.FieldType));
        Assert.Equal(("140", "Yes"), (afterSave.DigFields[2].Value, afterSave.DigFields[3].Value));
    }

    /// <summary>
    /// Polls up to 50 times, 100 ms apart, for about five seconds, then asserts the condition once
    /// more so a timeout fails the test.
    /// </summary>
    private static async Task Until(Func<Task<bool>> done)
    {
        for (var wait = 0; wait < 50 && !await done(); wait++)
            await Task.Delay(100);
        Assert.True(await done());
    }
}
