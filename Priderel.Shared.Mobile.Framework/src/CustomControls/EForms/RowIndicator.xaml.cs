/*
 * A MAUI content view whose FontSource value decides whether the GridLayout from its XAML is shown
 * and how far it is inset. OnPropertyChanged reacts only to FontSource: null and "[indent]" both
 * clear and hide the grid but leave different left margins, while any other value shows it with
 * margins on both sides.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RowIndicator : ContentView
    {
        /// <summary>
        /// The default string.Empty does not raise a property change, so the grid keeps its XAML
        /// state until FontSource is first set.
        /// </summary>
        public static readonly BindableProperty FontSourceProperty = BindableProperty.Create(nameof(FontSource), typeof(string), typeof(RowIndicator), string.Empty, BindingMode.TwoWay, propertyChanged: null);
        public string FontSource { get { return (string)GetValue(FontSourceProperty); } set { SetValue(FontSourceProperty, value); } }

        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(RowIndicator), 20.0); // default
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }

        public RowIndicator()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The base call runs first so normal change notification still happens before the name
        /// filter.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(FontSource))
            {
                if (Equals(FontSource, null))
                {
                    GridLayout.Children.Clear();
                    GridLayout.IsVisible = false;
                    // The 10-unit left margin here versus 45 for "[indent]" is the only difference
                    // between the two hidden states.
                    GridLayout.Margin = new Thickness(10, 0, 0, 0);
                }
                else if (Equals(FontSource, "[indent]"))
                {
                    GridLayout.Children.Clear();
                    GridLayout.IsVisible = false;
                    GridLayout.Margin = new Thickness(45, 0, 0, 0);
                }
                else
                {
                    // Children are not restored here, so a grid emptied by an earlier null or
                    // "[indent]" value is shown without them.
                    GridLayout.IsVisible = true;
                    GridLayout.Margin = new Thickness(10, 0, 10, 0);
                }
            }
        }
    }
}
