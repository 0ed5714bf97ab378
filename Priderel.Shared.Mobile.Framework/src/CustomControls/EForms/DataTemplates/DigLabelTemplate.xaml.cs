/*
 * Defines a data template whose content is declared in its paired XAML, compiled at build time.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Priderel.Shared.Mobile.Framework.CustomControls.EForms.Models;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms.DataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DigLabelTemplate : DataTemplate
    {
		public DigLabelTemplate()
        {
            // Loads the template body declared in the paired XAML.
            InitializeComponent();
        }
    }
}
