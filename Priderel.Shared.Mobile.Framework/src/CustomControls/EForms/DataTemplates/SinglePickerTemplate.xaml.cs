/*
 * Code-behind for a XAML-defined data template whose constructor builds the template from its
 * markup.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms.DataTemplates
{
    public partial class SinglePickerTemplate : DataTemplate
    {
        public SinglePickerTemplate()
        {
            InitializeComponent();
        }
    }
}
