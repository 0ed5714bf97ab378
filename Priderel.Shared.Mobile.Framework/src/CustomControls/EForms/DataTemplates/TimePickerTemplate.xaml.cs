/*
 * A data template whose layout comes entirely from its paired XAML markup.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms.DataTemplates
{
    
    public partial class TimePickerTemplate : DataTemplate
    {
        public TimePickerTemplate()
        {
            // Without this call, the template has no content to create.
            InitializeComponent();
        }
    }
}
