/*
 * Code-behind for an appointment timeline entry, built on a base class typed to
 * AppointmentViewModel, which loads its XAML layout on construction.
 */
using BadgerNotes.ViewModels;

namespace BadgerNotes.CustomControls;

public partial class AppointmentView : TimelineEntryViewBase<AppointmentViewModel>
{
	public AppointmentView()
	{
		InitializeComponent();
	}
}
