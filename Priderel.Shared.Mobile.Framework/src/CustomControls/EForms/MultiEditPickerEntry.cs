/*
 * A MAUI content view that summarises a set of editable picker items in EntryValue and opens a
 * popup to change them. ShowPopup_OnTapped, which ShowPicker also calls, resolves IPopupService
 * from the Prism container and passes it ListItems, the current Value and the display and
 * behaviour settings. A non-null result replaces Value and sets IsValid to true. Every non-null
 * change to Value, seen in OnPropertyChanged, rewrites EntryValue's text and colour. All state
 * lives in the bindable properties, and Value and IsValid bind two-way so the result reaches the
 * binding source.
 */
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Priderel.Shared.Mobile.Framework.CustomControls.EForms.Models;
using Priderel.Shared.Mobile.Framework.Popup;
using Prism;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiEditPickerEntry : ContentView
    {
        #region Bindable Properties
        public static readonly BindableProperty PlaceholderTextProperty = BindableProperty.Create(propertyName: nameof(PlaceholderText), returnType: typeof(string), declaringType: typeof(MultiEditPickerEntry), defaultValue: default(string), propertyChanged: null, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Two-way by default so a popup result written here flows back to the bound model; the
        /// null default means EntryValue is not updated until a non-null value arrives.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(propertyName: nameof(Value), returnType: typeof(IEnumerable<EditablePickerItemModel>), declaringType: typeof(MultiEditPickerEntry), defaultValue: default(IEnumerable<EditablePickerItemModel>), propertyChanged: null, defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// The full set of choices offered in the popup; this code only forwards it and never reads
        /// its items.
        /// </summary>
        public static readonly BindableProperty ListItemsProperty = BindableProperty.Create(propertyName: nameof(ListItems), returnType: typeof(IEnumerable<EditablePickerItemModel>), declaringType: typeof(MultiEditPickerEntry), defaultValue: default(IEnumerable<EditablePickerItemModel>), propertyChanged: null, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Two-way flag that this code only ever sets to true, after the popup returns a selection;
        /// nothing here resets it to false.
        /// </summary>
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(propertyName: nameof(IsValid), returnType: typeof(bool), declaringType: typeof(MultiEditPickerEntry), defaultValue: default(bool), propertyChanged: null, defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty TitleProperty = BindableProperty.Create(propertyName: nameof(Title), returnType: typeof(string), declaringType: typeof(MultiEditPickerEntry), defaultValue: default(string), propertyChanged: null, defaultBindingMode: BindingMode.OneWay);

        // Extended Properties
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(propertyName: nameof(HorizontalTextAlignment), returnType: typeof(TextAlignment), declaringType: typeof(MultiEditPickerEntry), defaultValue: default(TextAlignment), propertyChanged: null, defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(propertyName: nameof(TextColor), returnType: typeof(Color), declaringType: typeof(MultiEditPickerEntry), defaultValue: Colors.Black, propertyChanged: null, defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty DiscardPromptTextProperty = BindableProperty.Create(propertyName: nameof(DiscardPromptText), returnType: typeof(string), declaringType: typeof(MultiEditPickerEntry), defaultValue: null, propertyChanged: null, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Defaults to true and is only forwarded to the popup service.
        /// </summary>
        public static readonly BindableProperty IsMultiSelectProperty = BindableProperty.Create(propertyName: nameof(IsMultiSelect), returnType: typeof(bool), declaringType: typeof(MultiEditPickerEntry), defaultValue: true, propertyChanged: null, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Defaults to true, binds two-way, and is only forwarded to the popup service.
        /// </summary>
        public static readonly BindableProperty MustConfirmChangesProperty = BindableProperty.Create(propertyName: nameof(MustConfirmChanges), returnType: typeof(bool), declaringType: typeof(MultiEditPickerEntry), defaultValue: true, propertyChanged: null, defaultBindingMode: BindingMode.TwoWay);
        #endregion

        #region Properties
        public bool MustConfirmChanges
        {
            get
            {
                return (bool)GetValue(MustConfirmChangesProperty);
            }

            set
            {
                SetValue(MustConfirmChangesProperty, value);
            }
        }

        public bool IsMultiSelect
        {
            get
            {
                return (bool)GetValue(IsMultiSelectProperty);
            }

            set
            {
                SetValue(IsMultiSelectProperty, value);
            }
        }

        public string DiscardPromptText
        {
            get
            {
                return (string)GetValue(DiscardPromptTextProperty);
            }

            set
            {
                SetValue(DiscardPromptTextProperty, value);
            }
        }

        public Color TextColor
        {
            get
            {
                return (Color)GetValue(TextColorProperty);
            }

            set
            {
                SetValue(TextColorProperty, value);
            }
        }

        public TextAlignment HorizontalTextAlignment
        {
            get
            {
                return (TextAlignment)GetValue(HorizontalTextAlignmentProperty);
            }

            set
            {
                SetValue(HorizontalTextAlignmentProperty, value);
            }
        }

        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }

            set
            {
                SetValue(TitleProperty, value);
            }
        }

        public bool IsValid
        {
            get
            {
                return (bool)GetValue(IsValidProperty);
            }

            set
            {
                SetValue(IsValidProperty, value);
            }
        }

        public IEnumerable<EditablePickerItemModel> ListItems
        {
            get
            {
                return (IEnumerable<EditablePickerItemModel>)GetValue(ListItemsProperty);
            }

            set
            {
                SetValue(ListItemsProperty, value);
            }
        }

        public IEnumerable<EditablePickerItemModel> Value
        {
            get
            {
                return (IEnumerable<EditablePickerItemModel>)GetValue(ValueProperty);
            }

            set
            {
                SetValue(ValueProperty, value);
            }
        }

        public string PlaceholderText
        {
            get
            {
                return (string)GetValue(PlaceholderTextProperty);
            }

            set
            {
                SetValue(PlaceholderTextProperty, value);
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Opens the same popup from code, passing a null EventArgs that the handler never reads.
        /// </summary>
        public void ShowPicker()
        {
            ShowPopup_OnTapped(this, null);
        }
        #endregion

        #region Override Methods
        #region public
        public MultiEditPickerEntry()
        {
            // Creates EntryValue from the XAML, which OnPropertyChanged writes to whenever Value
            // changes.
            InitializeComponent();
        }
        #endregion
        #region protected
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // The null check also guards GetSelectionStateColor, whose Value.Any() call needs a
            // non-null sequence. Setting Value back to null leaves the previous text and colour on
            // screen.
            if (propertyName == nameof(Value) && Value != null)
            {
                EntryValue.Text = GetDisplayText();
                EntryValue.TextColor = GetSelectionStateColor();
            }
        }
        #endregion
        #endregion

        #region Event Handlers

        async void ShowPopup_OnTapped(object sender, EventArgs e)
        {
            // Awaits the popup, with deActivatedByDefault always true here. The current Value goes
            // in so the popup can start from the existing selection.
            var selectedValue = await ContainerLocator.Container.Resolve<IPopupService>().ShowMultiEditPickerPopup(ListItems,Value, Title,PlaceholderText,deActivatedByDefault: true, DiscardPromptText, IsMultiSelect, MustConfirmChanges);
            // A null result leaves both Value and IsValid unchanged.
            if (selectedValue != null)
            {
                // Assigning Value raises OnPropertyChanged, which refreshes EntryValue's text and
                // colour.
                Value = selectedValue;
                IsValid = true;
            }
        }

        private string GetDisplayText()
        {
            string displayString = string.Empty;
            if (Value == null)
            {
                return this.PlaceholderText;
            };

            // Only selected items count, each followed by a newline. For example, A (selected, no
            // edit value), B (selected, edit value "x") and C (not selected) give "A", newline, "B
            // - x", newline.
            displayString = Value.Where(choice => choice.IsSelected)
                              .Select(choice => string.IsNullOrEmpty(choice.EditValue) ? choice.ItemValue : FormatPicklistTextOptionDisplay(choice.ItemValue, choice.EditValue))
                              .Aggregate(displayString, (current, value) => current + (value + Environment.NewLine));
            // An empty result means nothing is selected, so the method falls through to the
            // placeholder.
            if(!string.IsNullOrEmpty(displayString))
            {
                // Drops the final character, which belongs to the trailing Environment.NewLine.
                // With a one-character newline, "A\nB - x\n" becomes "A\nB - x".
                return displayString.Remove(displayString.Length - 1);
            }
            return this.PlaceholderText; 
        }

        private string FormatPicklistTextOptionDisplay(string labelString, string extraFieldValue)
        {
            // Joins the item's label and its edited text with " - ", so "B" and "x" become "B -
            // x".
            return labelString + " - " + extraFieldValue;
        }

        private Color GetSelectionStateColor()
        {
            // Both colours come from application resources rather than from TextColor. The results
            // of TryGetValue are not checked before the casts below.
            Application.Current.Resources.TryGetValue("EFormInputTextColor", out var inputTextColor);
            Application.Current.Resources.TryGetValue("EFormSeparatorColor", out var separatorColor);
            // The choice depends only on whether Value has any elements, not on whether any are
            // selected. A Value whose items are all unselected therefore shows the placeholder in
            // the input text colour, while an empty Value uses the separator colour.
            return !Value.Any() ? (Color)separatorColor : (Color)inputTextColor;
        }

        #endregion
    }
}
