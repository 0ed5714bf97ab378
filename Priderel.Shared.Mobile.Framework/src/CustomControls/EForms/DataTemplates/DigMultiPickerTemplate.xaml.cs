/*
 * Partial class whose constructor loads the content declared in its paired XAML.
 */
using Microsoft.Maui.Controls.Xaml;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms.DataTemplates
{
    public partial class DigMultiPickerTemplate
    {
        public DigMultiPickerTemplate()
        {
            // Without this call, none of the XAML-declared elements or bindings are created.
            InitializeComponent();
        }
    }
}
