/*
 * Defines a data template whose content comes from its paired XAML, compiled at build time.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms.DataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DigDateTemplate : DataTemplate
    {
        public DigDateTemplate()
        {
            // Loads the paired XAML content; without this call the template defines no content.
            InitializeComponent();
        }
    }
}
