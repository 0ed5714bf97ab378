/*
 * Code-behind for a DataTemplate whose content is defined in XAML markup.
 */
using Microsoft.Maui.Controls;

namespace Priderel.Shared.Mobile.Framework.CustomControls.EForms.DataTemplates
{
	public partial class DatePickerTemplate : DataTemplate
	{
		public DatePickerTemplate()
		{
			// Skipping this leaves the template without its markup content.
			InitializeComponent();
		}
	}
}
