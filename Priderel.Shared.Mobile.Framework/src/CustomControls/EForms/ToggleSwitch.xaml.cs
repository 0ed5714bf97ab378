/*
 * Wraps a switch control from the XAML as a MAUI view with a two-way bindable object Value and an
 * IsValid flag. Switch state changes are written into Value, and every Value change replaces null
 * with false and sets IsValid to true. ToggleSwitchValue sets the switch to the opposite of Value.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToggleSwitch : ContentView
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(object), typeof(ToggleSwitch), null, BindingMode.TwoWay);

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create(
                nameof(IsValid), 
                typeof(bool), 
                typeof(ToggleSwitch), 
                false, 
                BindingMode.TwoWay);

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }

        public ToggleSwitch()
        {
            InitializeComponent();
        }

        public void ToggleSwitchValue()
        {
            // Needs Value to hold a bool, because the cast fails on any other type.
            SwitchToggle.IsOn = !(bool)Value;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName != nameof(Value)) return;
            
            // Setting null to false runs this method once more. On that pass the value is already
            // false, so the same value is stored again and the calls stop.
            Value = Value ?? false;
            IsValid = true;
        }

        private void SwitchToggle_OnStateChanged(object sender, Syncfusion.XForms.Buttons.SwitchStateChangedEventArgs e)
        {
            // Stores the switch's new state in Value, which passes it back through the two-way
            // binding.
            Value = e.NewValue;
        }
    }
}
