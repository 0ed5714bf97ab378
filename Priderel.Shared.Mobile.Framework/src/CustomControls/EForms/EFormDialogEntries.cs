/*
 * Form fields that show a value as a label and change it through a popup dialog. The base class
 * wires a tap to ShowDialogAsync, which fetches the popup service from the Prism container and
 * asks the subclass's AskAsync for an answer. Subclasses choose which popup to show and may change
 * how the value reads (ValueText) and how the label combines it with the placeholder (LabelText).
 * The label is recomputed from those two on property changes, so each subclass only supplies the
 * dialog and the formatting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Priderel.Shared.Mobile.Framework.CustomControls.EForms.Models;
using Priderel.Shared.Mobile.Framework.Popup;
using Prism.Ioc;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms
{
    /// <summary>
    /// A label showing the field's value, or the placeholder while there is none. A tap opens the
    /// dialog that changes the value; an answer becomes the value and marks the field valid,
    /// while a cancelled dialog (null) leaves both as they were.
    /// </summary>
    public abstract class EFormDialogEntry : ContentView
    {
        public static readonly BindableProperty PlaceholderTextProperty = BindableProperty.Create(nameof(PlaceholderText), typeof(string), typeof(EFormDialogEntry));
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(object), typeof(EFormDialogEntry), null, BindingMode.TwoWay);
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(EFormDialogEntry), false, BindingMode.TwoWay);

        /// <summary>
        /// Protected so subclasses can style it, as TextEntry does with its alignment.
        /// </summary>
        protected readonly Label ValueLabel = new Label { VerticalOptions = LayoutOptions.Center, LineBreakMode = LineBreakMode.WordWrap };

        protected EFormDialogEntry()
        {
            ValueLabel.SetDynamicResource(StyleProperty, "EFormEntryStyle");
            // Setting Content is itself a property change, so the label gets its first text here,
            // from the overrides of whichever subclass is being built.
            Content = ValueLabel;
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(async () => await ShowDialogAsync()) });
        }

        public string PlaceholderText { get => (string)GetValue(PlaceholderTextProperty); set => SetValue(PlaceholderTextProperty, value); }
        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public bool IsValid { get => (bool)GetValue(IsValidProperty); set => SetValue(IsValidProperty, value); }

        public async Task ShowDialogAsync()
        {
            // The service is resolved on each call rather than held, so the container must be
            // ready by the time a user taps.
            var answer = await AskAsync(ContainerLocator.Container.Resolve<IPopupService>());
            // Any non-null answer is taken as it is, an empty string included.
            if (answer != null)
            {
                Value = answer;
                IsValid = true;
            }
        }

        protected abstract Task<object> AskAsync(IPopupService popupService);

        /// <summary>
        /// Text of the value as shown. Subclasses that hold objects override it to pick the right
        /// text.
        /// </summary>
        protected virtual string ValueText => Value?.ToString();

        protected virtual string LabelText(string valueText) => string.IsNullOrEmpty(valueText) ? PlaceholderText : valueText;

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Every change except IsValid refreshes the label, so Value, PlaceholderText and
            // subclass settings such as OverwritePlaceholder show at once.
            if (propertyName != nameof(IsValid))
                ValueLabel.Text = LabelText(ValueText);
        }
    }

    /// <summary>
    /// Text edited in the text editor popup. With OverwritePlaceholder the value takes the
    /// placeholder's place; without it the placeholder stays and the value follows on a new line.
    /// </summary>
    public class TextEntry : EFormDialogEntry
    {
        public static readonly BindableProperty DialogTitleProperty = BindableProperty.Create(nameof(DialogTitle), typeof(string), typeof(TextEntry));
        /// <summary>
        /// The callback runs only when the alignment moves off its Start default, which matches the
        /// label's own default.
        /// </summary>
        public static readonly BindableProperty LabelTextAlignmentProperty = BindableProperty.Create(nameof(LabelTextAlignment), typeof(TextAlignment), typeof(TextEntry), TextAlignment.Start,
            propertyChanged: (entry, _, alignment) => ((TextEntry)entry).ValueLabel.HorizontalTextAlignment = (TextAlignment)alignment);
        public static readonly BindableProperty OverwritePlaceholderProperty = BindableProperty.Create(nameof(OverwritePlaceholder), typeof(bool), typeof(TextEntry), true);
        public static readonly BindableProperty MustConfirmChangesProperty = BindableProperty.Create(nameof(MustConfirmChanges), typeof(bool), typeof(TextEntry), true);

        public string DialogTitle { get => (string)GetValue(DialogTitleProperty); set => SetValue(DialogTitleProperty, value); }
        public TextAlignment LabelTextAlignment { get => (TextAlignment)GetValue(LabelTextAlignmentProperty); set => SetValue(LabelTextAlignmentProperty, value); }
        public bool OverwritePlaceholder { get => (bool)GetValue(OverwritePlaceholderProperty); set => SetValue(OverwritePlaceholderProperty, value); }
        public bool MustConfirmChanges { get => (bool)GetValue(MustConfirmChangesProperty); set => SetValue(MustConfirmChangesProperty, value); }

        /// <summary>
        /// Starts the editor and returns at once; the answer still lands in Value when the dialog
        /// closes.
        /// </summary>
        public void ShowTextEditor() => _ = ShowDialogAsync();

        /// <summary>
        /// The editor opens on the current value text, and MustConfirmChanges is passed through.
        /// </summary>
        protected override async Task<object> AskAsync(IPopupService popupService) =>
            await popupService.ShowTextEditorPopup(DialogTitle, ValueText, true, null, MustConfirmChanges);

        /// <summary>
        /// E.g. with OverwritePlaceholder off, placeholder "Notes" and value "fine", the label
        /// reads "Notes" with "fine" on the next line. With no value it reads just "Notes".
        /// </summary>
        protected override string LabelText(string valueText) =>
            OverwritePlaceholder || string.IsNullOrEmpty(valueText) ? base.LabelText(valueText) : PlaceholderText + Environment.NewLine + valueText;
    }

    /// <summary>
    /// One EnumPickListItemModel of ListItems, chosen in the enum picker popup; the value is the
    /// chosen item and the label shows its description.
    /// </summary>
    public class EnumPicker : EFormDialogEntry
    {
        public static readonly BindableProperty ListItemsProperty = BindableProperty.Create(nameof(ListItems), typeof(IEnumerable<object>), typeof(EnumPicker));
        public static readonly BindableProperty TitleTextProperty = BindableProperty.Create(nameof(TitleText), typeof(string), typeof(EnumPicker));

        public IEnumerable<object> ListItems { get => (IEnumerable<object>)GetValue(ListItemsProperty); set => SetValue(ListItemsProperty, value); }
        public string TitleText { get => (string)GetValue(TitleTextProperty); set => SetValue(TitleTextProperty, value); }

        /// <summary>
        /// ListItems must be set and hold only EnumPickListItemModel items; Cast fails on anything
        /// else.
        /// </summary>
        protected override async Task<object> AskAsync(IPopupService popupService) =>
            await popupService.ShowEnumPickerPopup(ListItems.Cast<EnumPickListItemModel>(), TitleText);

        /// <summary>
        /// A Value that is not an EnumPickListItemModel gives null here, so the label shows the
        /// placeholder.
        /// </summary>
        protected override string ValueText => (Value as EnumPickListItemModel)?.Description;
    }

    /// <summary>
    /// A text chosen from ListItems (shown by DisplayField) in the editable picker popup, or typed
    /// there when AllowEdit is set.
    /// </summary>
    public class EditablePickerEntry : EFormDialogEntry
    {
        public static readonly BindableProperty ListItemsProperty = BindableProperty.Create(nameof(ListItems), typeof(IEnumerable<object>), typeof(EditablePickerEntry));
        public static readonly BindableProperty TitleTextProperty = BindableProperty.Create(nameof(TitleText), typeof(string), typeof(EditablePickerEntry));
        public static readonly BindableProperty DisplayFieldProperty = BindableProperty.Create(nameof(DisplayField), typeof(string), typeof(EditablePickerEntry));
        public static readonly BindableProperty AllowEditProperty = BindableProperty.Create(nameof(AllowEdit), typeof(bool), typeof(EditablePickerEntry));

        public IEnumerable<object> ListItems { get => (IEnumerable<object>)GetValue(ListItemsProperty); set => SetValue(ListItemsProperty, value); }
        public string TitleText { get => (string)GetValue(TitleTextProperty); set => SetValue(TitleTextProperty, value); }
        public string DisplayField { get => (string)GetValue(DisplayFieldProperty); set => SetValue(DisplayFieldProperty, value); }
        public bool AllowEdit { get => (bool)GetValue(AllowEditProperty); set => SetValue(AllowEditProperty, value); }

        /// <summary>
        /// The current value text goes to the popup along with the list settings, and the popup's
        /// answer becomes Value as it comes back.
        /// </summary>
        protected override async Task<object> AskAsync(IPopupService popupService) =>
            await popupService.ShowEditablePickerPopup(ListItems, TitleText, DisplayField, AllowEdit, ValueText);
    }
}
