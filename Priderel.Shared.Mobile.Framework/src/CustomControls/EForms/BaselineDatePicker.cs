/*
 * Two form fields, one for a date and one for a time of day, each wrapping a platform picker and
 * exposing two-way Value and IsValid properties for binding. A choice in the picker is written to
 * Value and sets IsValid to true; nothing here sets it back to false. In the other direction, a
 * bound Value that is a DateTime or TimeSpan is pushed into the inner picker, while other values
 * leave the picker as it was.
 */
using System;
using Microsoft.Maui.Controls;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms
{
    /// <summary>
    /// A date chosen in the phone's date picker. The label shows the date, or the placeholder
    /// while there is none; a chosen date becomes the value and marks the field valid.
    /// </summary>
    public class BaselineDatePicker : ContentView
    {
        public static readonly BindableProperty PlaceholderTextProperty = BindableProperty.Create(nameof(PlaceholderText), typeof(string), typeof(BaselineDatePicker));
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(object), typeof(BaselineDatePicker), null, BindingMode.TwoWay);
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(BaselineDatePicker), false, BindingMode.TwoWay);
        public static readonly BindableProperty PopupTitleProperty = BindableProperty.Create(nameof(PopupTitle), typeof(string), typeof(BaselineDatePicker));
        public static readonly BindableProperty BaseLineValueProperty = BindableProperty.Create(nameof(BaseLineValue), typeof(int?), typeof(BaselineDatePicker));
        public static readonly BindableProperty MaxValueProperty = BindableProperty.Create(nameof(MaxValue), typeof(int?), typeof(BaselineDatePicker));
        public static readonly BindableProperty WarningMessageProperty = BindableProperty.Create(nameof(WarningMessage), typeof(string), typeof(BaselineDatePicker));

        private readonly Label _label = new Label { VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.End };
        /// <summary>
        /// Transparent, and added after the label into the same grid cell, so it lies over the
        /// label while the label is what shows.
        /// </summary>
        private readonly DatePicker _picker = new DatePicker { Opacity = 0 };

        public BaselineDatePicker()
        {
            _label.SetDynamicResource(StyleProperty, "EFormEntryStyle");
            // The change to Value runs ShowValue, which sets the picker to the date it already
            // has, so no second DateSelected follows.
            _picker.DateSelected += (_, e) =>
            {
                Value = e.NewDate;
                IsValid = true;
            };
            Content = new Grid { _label, _picker };
            // Runs once at start because no property change has named Value yet; with Value and
            // PlaceholderText still null, the label starts empty.
            ShowValue();
        }

        public string PlaceholderText { get => (string)GetValue(PlaceholderTextProperty); set => SetValue(PlaceholderTextProperty, value); }
        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public bool IsValid { get => (bool)GetValue(IsValidProperty); set => SetValue(IsValidProperty, value); }
        public string PopupTitle { get => (string)GetValue(PopupTitleProperty); set => SetValue(PopupTitleProperty, value); }
        public int? BaseLineValue { get => (int?)GetValue(BaseLineValueProperty); set => SetValue(BaseLineValueProperty, value); }
        public int? MaxValue { get => (int?)GetValue(MaxValueProperty); set => SetValue(MaxValueProperty, value); }
        public string WarningMessage { get => (string)GetValue(WarningMessageProperty); set => SetValue(WarningMessageProperty, value); }

        /// <summary>
        /// Opens the phone's date picker.
        /// </summary>
        public void ShowDatePicker() => _picker.Focus();

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // These are the only two properties ShowValue reads.
            if (propertyName is nameof(Value) or nameof(PlaceholderText))
                ShowValue();
        }

        private void ShowValue()
        {
            // A Value that is not a DateTime leaves the picker on whatever date it last had.
            if (Value is DateTime date)
                _picker.Date = date;
            // A DateTime shows as a culture-dependent short date, and any other non-null value
            // through ToString, e.g. a string "not known" as is. The placeholder shows only when
            // Value is null.
            _label.Text = Value is DateTime shown ? shown.ToShortDateString() : Value?.ToString() ?? PlaceholderText;
        }
    }

    /// <summary>
    /// A time of day chosen in the phone's time picker; the chosen time becomes the value and
    /// marks the field valid.
    /// </summary>
    public class TimePicker : ContentView
    {
        /// <summary>
        /// Runs only on an actual change. A value that is not a TimeSpan is kept in Value, but the
        /// picker keeps its time.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(object), typeof(TimePicker), null, BindingMode.TwoWay,
            propertyChanged: (picker, _, value) => { if (value is TimeSpan time) ((TimePicker)picker)._picker.Time = time; });
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(TimePicker), false, BindingMode.TwoWay);
        public static readonly BindableProperty PopupTitleProperty = BindableProperty.Create(nameof(PopupTitle), typeof(string), typeof(TimePicker));

        /// <summary>
        /// Fully qualified because this class's own name hides the platform TimePicker.
        /// </summary>
        private readonly Microsoft.Maui.Controls.TimePicker _picker = new Microsoft.Maui.Controls.TimePicker();

        public TimePicker()
        {
            _picker.TimeSelected += (_, e) =>
            {
                // The TimeSpan set here goes through the propertyChanged callback into the picker
                // unchanged, raising no further TimeSelected.
                Value = e.NewTime;
                IsValid = true;
            };
            Content = _picker;
        }

        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public bool IsValid { get => (bool)GetValue(IsValidProperty); set => SetValue(IsValidProperty, value); }
        public string PopupTitle { get => (string)GetValue(PopupTitleProperty); set => SetValue(PopupTitleProperty, value); }
    }
}
