/*
 * Defines a MAUI data template whose content is built from XAML that is compiled at build time.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms.DataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DigSinglePickerTemplate : DataTemplate
    {
        public DigSinglePickerTemplate()
        {
            // Loads the template's XAML-defined content; without this call the template stays
            // empty.
            InitializeComponent();
        }
    }
}
