/*
 * A form field that lets the user choose several items from a list in a popup and then shows how
 * many are chosen. Tapping the field resolves the popup service from the Prism container and
 * passes it the item list, the current selection, and the title, display and group settings, in
 * multi-select mode. A non-null result is written back to Value and marks the field valid. Each
 * change to Value, whether from the popup or from a binding, rewrites the entry text through
 * OnPropertyChanged and GetDisplayText, so the shown count stays in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Priderel.Shared.Mobile.Framework.Popup;
using Priderel.Shared.Mobile.Framework.Popup.Enums;
using Prism;
using Prism.Ioc;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms
{
    public partial class MultiPickerEntry : ContentView
    {
        #region Bindable Properties

        public static readonly BindableProperty PlaceholderTextProperty =
            BindableProperty.Create(nameof(PlaceholderText), typeof(string), typeof(MultiPickerEntry), default(string), BindingMode.OneWay);

        /// <summary>
        /// Two-way, so a selection made in the popup flows back to the bound source as well as
        /// being shown here.
        /// </summary>
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(IEnumerable<object>), typeof(MultiPickerEntry), default(IEnumerable<object>),
                BindingMode.TwoWay);

        public static readonly BindableProperty ListItemsProperty =
            BindableProperty.Create(nameof(ListItems), typeof(IEnumerable<object>), typeof(MultiPickerEntry), default(IEnumerable<object>),
                BindingMode.OneWay);

        /// <summary>
        /// Starts false and is set to true only after a popup returns a selection; this control
        /// never sets it back to false.
        /// </summary>
        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(MultiPickerEntry), false, BindingMode.TwoWay);

        public static readonly BindableProperty DisplayFieldProperty =
            BindableProperty.Create(nameof(DisplayField), typeof(string), typeof(MultiPickerEntry), default(string),
                BindingMode.OneWay);

        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(MultiPickerEntry), default(string), BindingMode.OneWay);

        public static readonly BindableProperty GroupFieldProperty =
            BindableProperty.Create(nameof(GroupField), typeof(string), typeof(MultiPickerEntry), default(string), BindingMode.OneWay);

        #endregion

        #region Properties

        public string GroupField
        {
            get { return (string) GetValue(GroupFieldProperty); }
            set { SetValue(GroupFieldProperty, value); }
        }

        public string Title
        {
            get { return (string) GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string DisplayField
        {
            get { return (string) GetValue(DisplayFieldProperty); }
            set { SetValue(DisplayFieldProperty, value); }
        }

        public bool IsValid
        {
            get { return (bool) GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }

        public IEnumerable<object> ListItems
        {
            get { return (IEnumerable<object>) GetValue(ListItemsProperty); }
            set { SetValue(ListItemsProperty, value); }
        }

        public IEnumerable<object> Value
        {
            get { return (IEnumerable<object>) GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string PlaceholderText
        {
            get { return (string) GetValue(PlaceholderTextProperty); }
            set { SetValue(PlaceholderTextProperty, value); }
        }
        #endregion
        public MultiPickerEntry()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // The string must match the name registered for ValueProperty, or the displayed count
            // would stop updating when Value changes.
            if (propertyName == "Value")
            {
                EntryValue.Text = GetDisplayText();
            }
        }

        async void ShowPopup_OnTapped(object sender, EventArgs e)
        {
            var result = await ContainerLocator.Container
                .Resolve<IPopupService>()
                .ShowPickerPopup(ListItems, Value, Title, DisplayField, null, null, PickerMode.MultiSelect, GroupField, true);

            // A null result leaves both Value and IsValid as they were.
            if (!Equals(result, null))
            {
                // Setting Value raises the "Value" property change, which refreshes the entry text
                // through OnPropertyChanged.
                Value = result;
                IsValid = true;
            }
        }

        private string GetDisplayText()
        {
            // Value and PlaceholderText may be null here, because this runs on every
            // Value change.
            var list = Value?.ToList() ?? new List<object>();
            // The plural suffix is added for any count other than one. With PlaceholderText
            // "Document ", zero items give "0 Documents", one gives "1 Document" and three give "3
            // Documents". The trim runs before the suffix is added, and a null PlaceholderText
            // leaves only the count and the suffix, such as "3 s".
            var plural = list.Count != 1 ? "s" : string.Empty;
            return $"{list.Count} {PlaceholderText?.Trim()}{plural}";
        }
    }
}
