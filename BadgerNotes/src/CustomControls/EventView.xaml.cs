using BadgerNotes.Models.Timeline;
using BadgerNotes.Resources.Strings;
using BadgerNotes.ViewModels;

namespace BadgerNotes.CustomControls;

/// <summary>
/// A week's likely events, or, with IsRecording set, the home recordings to take; each opens the
/// event's detail page through the view model.
/// </summary>
public partial class EventView : TimelineEntryViewBase<EventViewModel>
{
	public static readonly BindableProperty IsRecordingProperty = BindableProperty.Create(nameof(IsRecording), typeof(bool), typeof(EventView), false, propertyChanged: (view, _, _) => ((EventView)view).ShowEvents());

	public bool IsRecording
	{
		get => (bool)GetValue(IsRecordingProperty);
		set => SetValue(IsRecordingProperty, value);
	}

	public EventView()
	{
		// Must run first so the named root exists for x:Reference bindings.
		InitializeComponent();
		ShowEvents();
	}

	/// <summary>
	/// Lists the entry's recordings or its likely events under the matching header.
	/// </summary>
	private void ShowEvents()
	{
		HeaderLabel.Text = IsRecording ? AppResources.TimelineRecordingsToTakeLabel : AppResources.TimelineLikelyEventLabel;
		EventsLayout.SetBinding(BindableLayout.ItemsSourceProperty, IsRecording
			? $"{nameof(EventViewModel.ViewParams)}.{nameof(EntryModel)}.{nameof(TimelineEntryDisplayModel.Recordings)}"
			: $"{nameof(EventViewModel.ViewParams)}.{nameof(EntryModel)}.{nameof(TimelineEntryDisplayModel.LikelyEvents)}");
	}
}
