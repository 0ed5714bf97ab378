/*
 * A MAUI data template whose views come from its paired XAML, compiled at build time.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms.DataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DigGroupHeaderTemplate : DataTemplate
    {
        public DigGroupHeaderTemplate()
        {
            // Builds the XAML content; without this call the template defines no views.
            InitializeComponent();
        }
    }
}
