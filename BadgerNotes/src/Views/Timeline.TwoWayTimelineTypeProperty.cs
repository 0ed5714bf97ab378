/*
 * Registers TimelineType as a two-way bindable property on the Timeline view, so changes made
 * inside the view flow back to the bound source.
 */
using Priderel.PatientPortal.ServiceModels.Timeline;
using Prism.Navigation;

namespace BadgerNotes.Views;

public partial class Timeline : ContentView, IDestructible
{

    /// <summary>
    /// Default is null, and the trailing nulls mean no validation, coercion or change callbacks run
    /// when the value is set.
    /// </summary>
    public static readonly BindableProperty TimelineTypeProperty =
        BindableProperty.Create(
            nameof(TimelineType),
            typeof(TimelineType),
            typeof(Timeline),
            null,
            BindingMode.TwoWay,
            null,
            null,
            null,
            null,
            null);
    
}
