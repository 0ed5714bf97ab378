/*
 * Declares a data template whose layout is defined in the paired XAML file, compiled at build
 * time.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms.DataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DigMultiTextTemplate : DataTemplate
    {
        public DigMultiTextTemplate()
        {
            // Loads that XAML into this template, so it must run during construction.
            InitializeComponent();
        }
    }
}
