/*
 * A DataTemplate subclass whose XAML markup is compiled ahead of time.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms.DataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SwitchTemplate : DataTemplate
    {
        public SwitchTemplate()
        {
            // Builds the template's content from that markup.
            this.InitializeComponent();
        }
    }
}
