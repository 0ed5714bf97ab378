/*
 * Lets a timeline entry view model expose settable ITimelineEntryView parameters.
 */
using BadgerNotes.CustomControls;

namespace BadgerNotes.ViewModels.BaseViewModels;

public interface ITimelineEntryViewModel
{
  ITimelineEntryView ViewParams { get; set; }
}
