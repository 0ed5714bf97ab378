/*
 * Drives PopupService against a per-test popup stack and a minimal event aggregator, reading each
 * popup it pushes and answering it through the popup's own commands. Each Show call returns a task
 * that is left pending while the test inspects the topmost popup. That task is awaited only after
 * a command has answered it, so both the popup's content and the value it yields are checked. The
 * progress test also publishes through the aggregator to reach the progress popup's status.
 */
using Priderel.Shared.Mobile.Framework.CustomControls.EForms.Models;
using Priderel.Shared.Mobile.Framework.MessageTypes;
using Priderel.Shared.Mobile.Framework.Popup;
using Priderel.Shared.Mobile.Framework.Popup.Enums;
using Priderel.Shared.Mobile.Framework.Popup.Views;
using Prism.Events;

namespace BadgerNotes.Tests.Framework;

/// <summary>
/// Which popup PopupService shows for each dialog, and what the user's answer in it returns.
/// </summary>
[Collection(MauiCollection.Name)]
public class PopupServiceTests
{
    /// <summary>
    /// Creates each event type on its first request and returns the same instance afterwards, so a
    /// message the test publishes reaches whatever subscribed to that event earlier.
    /// </summary>
    private sealed class Events : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new();
        /// <summary>
        /// TryGetValue finds an existing event; otherwise the assignment expression stores a new
        /// one and yields it in the same step.
        /// </summary>
        public T GetEvent<T>() where T : EventBase, new() => (T)(_events.TryGetValue(typeof(T), out var e) ? e : _events[typeof(T)] = new T());
    }

    private readonly FrameworkTestKit.TestPopups _popups = new();
    private readonly Events _events = new();
    private readonly PopupService _service;

    public PopupServiceTests()
    {
        FrameworkTestKit.EnsurePhone();
        _service = new PopupService(_events, _popups);
    }

    [Fact]
    public async Task AnInformationPopupShowsTheMessageUntilTheUserConfirms()
    {
        // Not awaited yet: the task completes only when the popup is confirmed.
        var shown = _service.ShowInformationPopup("Your reading was saved");

        var popup = _popups.Top<InformationPopup>();
        // With no button text given, the confirm button reads OK.
        Assert.Equal(("Your reading was saved", "OK"), (popup.MessageText, popup.ConfirmButtonText));
        Assert.False(shown.IsCompleted);
        popup.ConfirmCommand.Execute(null);
        await shown;
        // Confirming also removes the popup from the stack.
        Assert.Empty(_popups.PopupStack);
    }

    [Fact]
    public async Task AConfirmPopupAnswersTrueOnlyForConfirm()
    {
        var confirmed = _service.ShowConfirmPopup("Log out?");
        var popup = _popups.Top<ConfirmPopup>();
        // Without labels, the confirm popup's buttons read Yes and No.
        Assert.Equal(("Log out?", "Yes", "No"), (popup.MessageText, popup.ConfirmButtonText, popup.CancelButtonText));
        popup.ConfirmCommand.Execute(null);
        Assert.True(await confirmed);

        var cancelled = _service.ShowConfirmPopup("Log out?", "Log out", "Stay");
        _popups.Top<ConfirmPopup>().CancelCommand.Execute(null);
        // Cancel answers false, and each answered popup has left the stack.
        Assert.False(await cancelled);
        Assert.Empty(_popups.PopupStack);
    }

    [Fact]
    public async Task APickerAnswersTheChosenItemsInSourceOrder()
    {
        var items = new object[] { "a", "b", "c" };

        // The second argument preselects c, and selecting a adds to it. The answer lists the
        // chosen items in source order, a then c, not in the order they were picked.
        var multi = _service.ShowPickerPopup(items, new object[] { "c" });
        var picker = _popups.Top<PickerPopup>();
        picker.SelectCommand.Execute("a");
        picker.ConfirmCommand.Execute(null);
        Assert.Equal(new object[] { "a", "c" }, await multi);

        // In single-select mode, choosing an item answers at once with no confirm step.
        var single = _service.ShowPickerPopup(items, mode: PickerMode.SingleSelect);
        _popups.Top<PickerPopup>().SelectCommand.Execute("b");
        Assert.Equal(new object[] { "b" }, await single);

        var cancelled = _service.ShowPickerPopup(items);
        _popups.Top<PickerPopup>().CancelCommand.Execute(null);
        // Cancelling a picker answers null.
        Assert.Null(await cancelled);
    }

    [Fact]
    public async Task ChangesAreDroppedOnCancelOnlyWhenTheyMustBeConfirmed()
    {
        var pickList = new[] { new EditablePickerItemModel { ItemId = "x", ItemValue = "X" }, new EditablePickerItemModel { ItemId = "y", ItemValue = "Y" } };
        // Only y is currently chosen, with an edit value, so the popup opens with the second item
        // selected.
        var current = new[] { new EditablePickerItemModel { ItemId = "y", IsSelected = true, EditValue = "late" } };

        var dropped = _service.ShowMultiEditPickerPopup(pickList, current, "Allergies", "Details");
        var picker = _popups.Top<EditableMultiPickerPopup>();
        Assert.Equal(new[] { false, true }, picker.Items.Select(i => i.IsSelected));
        picker.SelectCommand.Execute(picker.Items[0]);
        // With confirmation required, as it is when the flag is not passed, cancelling answers
        // null. The pick list passed in is left unselected, so the popup's selections did not
        // reach those objects.
        picker.CancelCommand.Execute(null);
        Assert.Null(await dropped);
        Assert.DoesNotContain(pickList, i => i.IsSelected);

        var kept = _service.ShowMultiEditPickerPopup(pickList, current, "Allergies", "Details", userMustConfirmChanges: false);
        picker = _popups.Top<EditableMultiPickerPopup>();
        picker.SelectCommand.Execute(picker.Items[0]);
        picker.CancelCommand.Execute(null);
        // When changes need no confirmation, cancel still returns the edited selection: x newly
        // selected with no edit value, and y kept with its edit value.
        Assert.Equal(new[] { "x True ", "y True late" }, (await kept).Select(i => $"{i.ItemId} {i.IsSelected} {i.EditValue}"));

        var edited = _service.ShowTextEditorPopup("Note", "Hello", maxLength: 5, userMustConfirmChanges: true);
        var editor = _popups.Top<TextEditorPopup>();
        // The text typed runs past maxLength; with confirmation required, cancelling answers null.
        editor.Text = "Hello there";
        editor.CancelCommand.Execute(null);
        Assert.Null(await edited);

        edited = _service.ShowTextEditorPopup("Note", "Hello", maxLength: 5);
        _popups.Top<TextEditorPopup>().Text = "Bye now";
        _popups.Top<TextEditorPopup>().CancelCommand.Execute(null);
        // Without confirmation, cancel returns the text cut to maxLength: the seven characters of
        // Bye now become the first five, Bye n.
        Assert.Equal("Bye n", await edited);
    }

    [Fact]
    public async Task DismissingTheLongRunningProgressClosesEveryPopup()
    {
        // Unlike the other popups, showing the progress popup completes at once.
        await _service.ShowLongRunningProgress("Downloading video");
        var progress = _popups.Top<LongRunningProcessPopup>();
        Assert.Equal("Downloading video", progress.Header);
        // Publishing a PopupBusyStatusChangeMessage updates the status the progress popup shows.
        _events.GetEvent<PopupBusyStatusChangeMessage>().Publish("50%");
        Assert.Equal("50%", progress.Status);
        var information = _service.ShowInformationPopup("Still working");

        // Dismissing the progress removes every popup on the stack, including the information
        // popup pushed above it. That popup's pending task then completes.
        await _service.DismissLongRunningProgress();

        Assert.Empty(_popups.PopupStack);
        await information;
    }
}
