/*
 * MAUI data template whose content comes from its paired XAML markup.
 */
using Microsoft.Maui.Controls;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms.DataTemplates
{
	public partial class EnumPickerTemplate : DataTemplate
	{
		public EnumPickerTemplate()
		{
			
			// Loads that XAML into the template when it is constructed.
			InitializeComponent();
		}
	}
}
