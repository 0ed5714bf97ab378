/*
 * Registers a bindable timeline entry property on the Timeline view, and the constructor builds
 * the view's markup-defined content.
 */
using BadgerNotes.Models.Timeline;
using Prism.Navigation;

namespace BadgerNotes.Views;

public partial class Timeline : ContentView, IDestructible
{
	/// <summary>
	/// The default model is created once, during static initialization, so its UtcNow timestamp is
	/// fixed when the Timeline type first initializes.
	/// </summary>
	public static readonly BindableProperty TimelineEntryProperty = BindableProperty.Create(nameof(TimelineEntry),
		typeof(TimelineEntryDisplayModel), typeof(Timeline),
		new TimelineEntryDisplayModel(string.Empty, true, false, DateTime.UtcNow));
	
	public Timeline()
	{
		InitializeComponent();
	}
}
