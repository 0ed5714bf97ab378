/*
 * Code-behind for a MAUI data template whose layout is defined in its paired XAML.
 */
using Microsoft.Maui.Controls;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms.DataTemplates
{
    public partial class BaseValueTemplate : DataTemplate
    {
        public BaseValueTemplate()
        {
            // Loads the XAML-defined content; without this call the template has none.
            InitializeComponent();
        }
    }
}
