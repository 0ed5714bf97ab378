/*
 * An abstract base for timeline entry views that, during construction, resolves a view model of
 * type T from the Prism container and passes itself to that view model as ViewParams. The view
 * model can then reach the pregnancy id, baby id, timeline type and display model that bindings
 * set on this view.
 */
using BadgerNotes.Models.Timeline;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.PatientPortal.ServiceModels.Timeline;
using Prism.Ioc;

namespace BadgerNotes.CustomControls;

public abstract class TimelineEntryViewBase<T> : ContentView, ITimelineEntryView where T : ITimelineEntryViewModel
{
    /// <summary>
    /// No default value is given, so an unset id reads as Guid.Empty.
    /// </summary>
    public static readonly BindableProperty PregnancyEntityIdProperty = BindableProperty.Create(nameof(PregnancyEntityId), typeof(Guid), typeof(TimelineEntryViewBase<T>));
    public static readonly BindableProperty TimelineTypeProperty = BindableProperty.Create(nameof(TimelineType), typeof(TimelineType), typeof(TimelineEntryViewBase<T>));
    public static readonly BindableProperty BabyEntityIdProperty = BindableProperty.Create(nameof(BabyEntityId), typeof(Guid), typeof(TimelineEntryViewBase<T>));
    public static readonly BindableProperty EntryModelProperty = BindableProperty.Create(nameof(EntryModel), typeof(TimelineEntryDisplayModel), typeof(TimelineEntryViewBase<T>));

    public T ViewModel { get; private set; }

    public Guid PregnancyEntityId
    {
        get => (Guid)GetValue(PregnancyEntityIdProperty);
        set => SetValue(PregnancyEntityIdProperty, value);
    }

    public TimelineType TimelineType
    {
        get => (TimelineType)GetValue(TimelineTypeProperty);

        set => SetValue(TimelineTypeProperty, value);
    }

    public Guid BabyEntityId
    {
        get => (Guid)GetValue(BabyEntityIdProperty);
        set => SetValue(BabyEntityIdProperty, value);
    }

    public TimelineEntryDisplayModel EntryModel
    {
        get => (TimelineEntryDisplayModel)GetValue(EntryModelProperty);
        set => SetValue(EntryModelProperty, value);
    }

    protected TimelineEntryViewBase()
    {
        // This runs before XAML or bindings assign any property, so the bindable values are still
        // defaults here.
        Initialize();
    }

    private void Initialize()
    {
        // ContainerLocator.Container must already be set up when any subclass is constructed.
        ViewModel = ContainerLocator.Container.Resolve<T>();

        var viewModel = ViewModel;
        viewModel.ViewParams = this;
    }
}
