/*
 * A MAUI data template whose content is built from XAML markup.
 */
using Microsoft.Maui.Controls;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms.DataTemplates
{
	public partial class NumberTemplate : DataTemplate
	{
		public NumberTemplate()
		{
			// Loads the markup-defined content; without it the template stays empty.
			InitializeComponent();
		}
	}
}
