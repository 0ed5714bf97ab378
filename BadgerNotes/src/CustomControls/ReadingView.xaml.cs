/*
 * Code-behind that loads its XAML and specializes the timeline entry base for ReadingViewModel.
 */
using BadgerNotes.ViewModels;


using BadgerNotes.Models.Timeline;

namespace BadgerNotes.CustomControls;

public partial class ReadingView : TimelineEntryViewBase<ReadingViewModel>
{
    public ReadingView()
    {
        InitializeComponent();
    }
}
