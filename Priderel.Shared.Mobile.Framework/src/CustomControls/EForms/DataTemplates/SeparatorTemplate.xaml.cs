/*
 * Data template whose content is declared in its paired XAML markup.
 */
using Microsoft.Maui.Controls;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms.DataTemplates
{
    public partial class SeparatorTemplate : DataTemplate
    {
        public SeparatorTemplate()
        {
            // Loads the XAML-defined template content when constructed.
            InitializeComponent();
        }
    }
}
