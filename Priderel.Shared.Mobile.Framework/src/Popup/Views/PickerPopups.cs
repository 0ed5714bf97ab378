/*
 * Four pickers built on DialogPopup. Each one supplies its content, what happens when an item is
 * chosen, and the result for confirm; one of them also supplies the result for cancel. Each
 * Get...Async method returns the base's Response task, which the caller awaits for the answer.
 * PickerPopup and EditablePickerPopup read the display and group text by reflection on a property
 * named by a string, so an unknown name gives null rather than an error. PickerPopup keeps its
 * CollectionView in a field, so CreateContent must run before ConfirmResult or a multi-select
 * Select.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Priderel.Shared.Mobile.Framework.CustomControls.EForms.Models;
using Priderel.Shared.Mobile.Framework.Popup.Enums;
using Priderel.Shared.Mobile.Framework.Resources.Strings;

namespace Priderel.Shared.Mobile.Framework.Popup.Views
{
    /// <summary>
    /// Picks items from SourceItems. Single select answers the chosen item at once; multi select
    /// toggles items, starting from SelectedItems, and confirm answers them in source order.
    /// Cancel answers null.
    /// </summary>
    public class PickerPopup : DialogPopup<List<object>>
    {
        /// <summary>
        /// Set by CreateContent. In multi select, its SelectedItems is the live selection that
        /// Select toggles and ConfirmResult reads.
        /// </summary>
        private CollectionView _list;

        public string TitleText { get; set; }
        public string CellDisplayText { get; set; }
        public string GroupField { get; set; }
        public IEnumerable<object> SourceItems { get; set; }
        public IEnumerable<object> SelectedItems { get; set; }
        public string ConfirmButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public PickerMode Mode { get; set; }

        public Task<List<object>> GetMultiPickerResultAsync() => Response;

        protected override void Select(object item)
        {
            // Single select answers at once with a one-item list. In multi select, Remove
            // returning false means the item was not selected, so it is added instead: tapping A
            // twice leaves it unselected.
            if (Mode == PickerMode.SingleSelect)
                Answer(new List<object> { item });
            else if (!_list.SelectedItems.Remove(item))
                _list.SelectedItems.Add(item);
        }

        /// <summary>
        /// Filters SourceItems rather than copying the selection, so the result follows source
        /// order, not tap order: with sources A, B, C and taps C then A, the answer is [A, C].
        /// Selected items that are not in SourceItems are dropped, and Contains uses the items' own
        /// equality.
        /// </summary>
        protected override List<object> ConfirmResult() => SourceItems.Where(_list.SelectedItems.Contains).ToList();

        protected override View CreateContent()
        {
            var items = SourceItems.ToList();
            // With GroupField set, items are sorted by that property's text so each group sits
            // together. An item lacking the property, or with a null value, has a null key, which
            // OrderBy puts first. OrderBy is stable, so order within a group is kept.
            _list = List(string.IsNullOrEmpty(GroupField) ? items : items.OrderBy(item => item.GetType().GetProperty(GroupField)?.GetValue(item)?.ToString()).ToList(), CellDisplayText);
            if (Mode == PickerMode.MultiSelect)
            {
                _list.SelectionMode = SelectionMode.Multiple;
                // A null SelectedItems preselects nothing. Only multi select uses SelectedItems at
                // all.
                foreach (var item in SelectedItems ?? Enumerable.Empty<object>())
                    _list.SelectedItems.Add(item);
            }
            return Stack(Caption(TitleText), _list, Button(ConfirmButtonText, ConfirmCommand), Button(CancelButtonText, CancelCommand));
        }
    }

    /// <summary>
    /// Answers the display text of the chosen item or, when editing is allowed, the text typed;
    /// cancel answers null.
    /// </summary>
    public class EditablePickerPopup : DialogPopup<string>
    {
        public string CellDisplayText { get; set; }
        public IEnumerable<object> SourceItems { get; set; }
        public string TitleText { get; set; }
        public bool AllowEdit { get; set; }
        public string SourceText { get; set; }
        public string Text { get; set; }

        public Task<string> GetEditablePickerResultAsync() => Response;

        /// <summary>
        /// Answers the item's own text when CellDisplayText is empty, else that property's value as
        /// text; a missing property or a null value answers null.
        /// </summary>
        protected override void Select(object item) =>
            Answer((string.IsNullOrEmpty(CellDisplayText) ? item : item.GetType().GetProperty(CellDisplayText)?.GetValue(item))?.ToString());

        /// <summary>
        /// With editing off, confirm answers null just as cancel does. If Text was never set, the
        /// starting SourceText is answered.
        /// </summary>
        protected override string ConfirmResult() => AllowEdit ? Text ?? SourceText : null;

        protected override View CreateContent()
        {
            var entry = new Entry { Text = SourceText, IsVisible = AllowEdit };
            // OneWayToSource means typing writes to the bound Text, while the entry's starting
            // text comes from SourceText set above.
            entry.SetBinding(Entry.TextProperty, nameof(Text), BindingMode.OneWayToSource);
            return Stack(Caption(TitleText), entry, List(SourceItems, CellDisplayText), Button(AppResources.Ok, ConfirmCommand), Button(AppResources.Cancel, CancelCommand));
        }
    }

    /// <summary>
    /// Answers the chosen item; cancel answers null.
    /// </summary>
    public class EnumPickerPopup : DialogPopup<EnumPickListItemModel>
    {
        public IEnumerable<EnumPickListItemModel> SourceItems { get; set; }
        public string TitleText { get; set; }

        public Task<EnumPickListItemModel> GetEnumPickerResultAsync() => Response;

        /// <summary>
        /// The cast relies on the list holding only EnumPickListItemModel items, as CreateContent
        /// gives it.
        /// </summary>
        protected override void Select(object item) => Answer((EnumPickListItemModel)item);

        /// <summary>
        /// There is no confirm button, so the answer comes from a tap or from cancel.
        /// </summary>
        protected override View CreateContent() =>
            Stack(Caption(TitleText), List(SourceItems, nameof(EnumPickListItemModel.Description)), Button(AppResources.Cancel, CancelCommand));
    }

    /// <summary>
    /// Works on copies of SourceItems whose selection and edit texts start from the matching
    /// SelectedItems. Selecting toggles an item (single select clears the others). Confirm
    /// answers the copies; cancel answers null when changes must be confirmed, else the copies.
    /// </summary>
    public class EditableMultiPickerPopup : DialogPopup<List<EditablePickerItemModel>>
    {
        /// <summary>
        /// Built on the first read of Items and kept, so later changes to SourceItems or
        /// SelectedItems are not seen.
        /// </summary>
        private List<EditablePickerItemModel> _items;

        public IEnumerable<EditablePickerItemModel> SourceItems { get; set; }
        public IEnumerable<EditablePickerItemModel> SelectedItems { get; set; }
        public string TitleText { get; set; }
        public string EditPlaceHolder { get; set; }
        public string DiscardChangesText { get; set; }
        public bool IsMultiSelect { get; set; }
        public bool MustConfirmChanges { get; set; }

        /// <summary>
        /// A null SourceItems gives an empty list. The rows bind to these copies and confirm
        /// answers them, so edits never reach the caller's SourceItems objects.
        /// </summary>
        public List<EditablePickerItemModel> Items => _items ??= (SourceItems ?? Enumerable.Empty<EditablePickerItemModel>()).Select(Copy).ToList();

        public Task<List<EditablePickerItemModel>> GetEditableMultiPickerAsync() => Response;

        protected override void Select(object item)
        {
            var chosen = (EditablePickerItemModel)item;
            // Single select clears every other copy first, so after the toggle at most one item is
            // selected; tapping the selected item clears it and leaves none.
            if (!IsMultiSelect)
                Items.Where(other => other != chosen).ToList().ForEach(other => other.IsSelected = false);
            chosen.IsSelected = !chosen.IsSelected;
        }

        protected override List<EditablePickerItemModel> ConfirmResult() => Items;

        /// <summary>
        /// When MustConfirmChanges is false, cancel still answers the edited copies, so changes
        /// made before cancel are kept.
        /// </summary>
        protected override List<EditablePickerItemModel> CancelResult() => MustConfirmChanges ? null : Items;

        protected override View CreateContent()
        {
            var list = new CollectionView
            {
                ItemsSource = Items,
                ItemTemplate = new DataTemplate(() =>
                {
                    var check = new CheckBox();
                    // Ticking the checkbox writes IsSelected through this binding without passing
                    // through Select, so in single select it does not clear the other items.
                    check.SetBinding(CheckBox.IsCheckedProperty, nameof(EditablePickerItemModel.IsSelected), BindingMode.TwoWay);
                    var label = new Label { VerticalOptions = LayoutOptions.Center };
                    label.SetBinding(Label.TextProperty, nameof(EditablePickerItemModel.ItemValue));
                    var edit = new Entry { Placeholder = EditPlaceHolder };
                    edit.SetBinding(Entry.TextProperty, nameof(EditablePickerItemModel.EditValue), BindingMode.TwoWay);
                    edit.SetBinding(IsVisibleProperty, nameof(EditablePickerItemModel.IsEditable));
                    return new HorizontalStackLayout { check, label, edit };
                })
            };
            return Stack(Caption(TitleText), list, Button(AppResources.Ok, ConfirmCommand), Button(AppResources.Cancel, CancelCommand));
        }

        private EditablePickerItemModel Copy(EditablePickerItemModel source)
        {
            // Matches on ItemId and takes the first match if SelectedItems has duplicates. An item
            // with no match starts unselected, with the source's EditValue.
            var current = SelectedItems?.FirstOrDefault(item => item.ItemId == source.ItemId);
            return new EditablePickerItemModel
            {
                ItemId = source.ItemId,
                ItemValue = source.ItemValue,
                AutomationId = source.AutomationId,
                IsEditable = source.IsEditable,
                GroupName = source.GroupName,
                IsSelected = current?.IsSelected ?? false,
                EditValue = current?.EditValue ?? source.EditValue
            };
        }
    }
}
