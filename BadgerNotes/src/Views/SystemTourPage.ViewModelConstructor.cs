/*
 * Loads the tour page's XAML layout and binds it to the supplied view model.
 */
using BadgerNotes.ViewModels;

namespace BadgerNotes.Views;

public partial class SystemTourPage : ContentPage
{
	public SystemTourPage(SystemTourPageViewModel systemTourPageViewModel)
	{
		InitializeComponent();
		BindingContext = systemTourPageViewModel;
	}
}
