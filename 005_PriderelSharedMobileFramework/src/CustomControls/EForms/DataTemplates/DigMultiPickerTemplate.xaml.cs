using Xamarin.Forms.Xaml;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms.DataTemplates
{
    [XamlFilePath("CustomControls/EForms/DataTemplates/DigMultiPickerTemplate.xaml")]
    public partial class DigMultiPickerTemplate
    {
        public DigMultiPickerTemplate()
        {
            // Builds the bordered grid from the XAML; its bindings expect an EFormFieldModel.
            InitializeComponent();
        }
    }
}
