/*
 * Data template whose layout comes from its paired XAML, compiled at build time.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms.DataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DigNumericTemplate : DataTemplate
    {
        public DigNumericTemplate()
        {
            // Loads the XAML-declared content into this template.
            InitializeComponent();
        }
    }
}
