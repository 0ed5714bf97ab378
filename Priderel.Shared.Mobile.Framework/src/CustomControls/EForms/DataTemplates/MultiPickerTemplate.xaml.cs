/*
 * A MAUI DataTemplate whose content is declared in its paired XAML file.
 */
using Microsoft.Maui.Controls;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms.DataTemplates
{
    public partial class MultiPickerTemplate : DataTemplate
    {
        public MultiPickerTemplate()
        {
            // Applies the paired XAML definition to this template instance.
            InitializeComponent();
        }
    }
}
