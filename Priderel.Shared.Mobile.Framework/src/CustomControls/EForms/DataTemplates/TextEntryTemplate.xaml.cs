/*
 * A MAUI data template whose layout is declared in its paired XAML.
 */
using Microsoft.Maui.Controls;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms.DataTemplates
{
    public partial class TextEntryTemplate : DataTemplate
    {
        public TextEntryTemplate()
        {
            // Builds the template's content from that XAML markup.
            InitializeComponent();
        }
    }
}
