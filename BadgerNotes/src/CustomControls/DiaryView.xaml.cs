/*
 * Timeline entry view for diary items, typed to DiaryViewModel through TimelineEntryViewBase.
 */
using BadgerNotes.Resources.Strings;
using BadgerNotes.ViewModels;
using Prism.Commands;

namespace BadgerNotes.CustomControls;
public partial class DiaryView : TimelineEntryViewBase<DiaryViewModel>
{
	public DiaryView()
	{
		// Builds the XAML layout; its named controls exist only after this call.
		InitializeComponent();
	}
}
