using Microsoft.Maui.Controls;

namespace BadgerNotes.Views
{
	public partial class SystemTourPage : ContentPage
	{
	}
}
