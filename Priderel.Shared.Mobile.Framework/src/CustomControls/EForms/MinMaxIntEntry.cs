using Microsoft.Maui.Controls;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms
{
    /// <summary>
    /// A whole number typed in. Clearing the text clears the value; text that is not a whole
    /// number, or a number outside MinValue..MaxValue, makes the field invalid. The limits apply
    /// only when MaxValue is above MinValue (a field without limits has both at 0).
    /// </summary>
    public class MinMaxIntEntry : ContentView
    {
        public static readonly BindableProperty PlaceholderTextProperty = BindableProperty.Create(nameof(PlaceholderText), typeof(string), typeof(MinMaxIntEntry));
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(object), typeof(MinMaxIntEntry), null, BindingMode.TwoWay);
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(MinMaxIntEntry), false, BindingMode.TwoWay);
        public static readonly BindableProperty MinValueProperty = BindableProperty.Create(nameof(MinValue), typeof(int?), typeof(MinMaxIntEntry));
        public static readonly BindableProperty MaxValueProperty = BindableProperty.Create(nameof(MaxValue), typeof(int?), typeof(MinMaxIntEntry));
        public static readonly BindableProperty OverwritePlaceholderProperty = BindableProperty.Create(nameof(OverwritePlaceholder), typeof(bool), typeof(MinMaxIntEntry), true);

        private readonly BorderlessEntry _entry = new BorderlessEntry { Keyboard = Keyboard.Numeric, HorizontalTextAlignment = TextAlignment.End };

        public MinMaxIntEntry()
        {
            _entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(PlaceholderText), source: this));
            _entry.TextChanged += (_, e) => OnTextChanged(e.NewTextValue);
            Content = _entry;
        }

        public string PlaceholderText { get => (string)GetValue(PlaceholderTextProperty); set => SetValue(PlaceholderTextProperty, value); }
        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public bool IsValid { get => (bool)GetValue(IsValidProperty); set => SetValue(IsValidProperty, value); }
        public int? MinValue { get => (int?)GetValue(MinValueProperty); set => SetValue(MinValueProperty, value); }
        public int? MaxValue { get => (int?)GetValue(MaxValueProperty); set => SetValue(MaxValueProperty, value); }

        /// <summary>
        /// With it, the placeholder gives way to the number as soon as one is typed.
        /// </summary>
        public bool OverwritePlaceholder { get => (bool)GetValue(OverwritePlaceholderProperty); set => SetValue(OverwritePlaceholderProperty, value); }

        public new bool Focus() => _entry.Focus();

        protected virtual bool InRange(int number) =>
            !(MaxValue > MinValue) || (number >= MinValue && number <= MaxValue);

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(Value) && _entry.Text != Value?.ToString())
                _entry.Text = Value?.ToString();
        }

        private void OnTextChanged(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                Value = null;
                IsValid = true;
            }
            else if (int.TryParse(text, out var number))
            {
                Value = number;
                IsValid = InRange(number);
            }
            else
            {
                IsValid = false;
            }
        }
    }

    /// <summary>
    /// A number measured against a baseline: valid from MinValue up to AppLimitValue, the most the
    /// app accepts; MaxValue and BaseLineValue are the reference figures the row shows.
    /// </summary>
    public class BaselineIntEntry : MinMaxIntEntry
    {
        public static readonly BindableProperty BaseLineValueProperty = BindableProperty.Create(nameof(BaseLineValue), typeof(int?), typeof(BaselineIntEntry));
        public static readonly BindableProperty AppLimitValueProperty = BindableProperty.Create(nameof(AppLimitValue), typeof(int?), typeof(BaselineIntEntry));
        public static readonly BindableProperty WarningMessageProperty = BindableProperty.Create(nameof(WarningMessage), typeof(string), typeof(BaselineIntEntry));

        public int? BaseLineValue { get => (int?)GetValue(BaseLineValueProperty); set => SetValue(BaseLineValueProperty, value); }
        public int? AppLimitValue { get => (int?)GetValue(AppLimitValueProperty); set => SetValue(AppLimitValueProperty, value); }
        public string WarningMessage { get => (string)GetValue(WarningMessageProperty); set => SetValue(WarningMessageProperty, value); }

        protected override bool InRange(int number) => number >= (MinValue ?? int.MinValue) && number <= (AppLimitValue ?? int.MaxValue);
    }
}
