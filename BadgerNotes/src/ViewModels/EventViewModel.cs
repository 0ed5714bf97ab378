/*
 * Opens a detail page for a chosen timeline entry. The command is enabled only while CanExecute is
 * true, and it runs ViewEventAsync through InvokeAsync. ViewEventAsync sets Busy, logs a view-load
 * activity, then navigates modally with the entry's key, metadata, a composed title and a subtitle
 * that depends on the entry type.
 */
using BadgerNotes.Models.Timeline;
using BadgerNotes.ViewModels.BaseViewModels;
using Prism.Commands;
using Prism.Navigation;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Priderel.PatientPortal.ServiceModels.Log.Events;
using BadgerNotes.Services.Core.Interfaces;
using Priderel.PatientPortal.ServiceModels.Log;
using Priderel.Shared.Mobile.Framework.Logging;
using BadgerNotes.Resources.Strings;

namespace BadgerNotes.ViewModels;

public class EventViewModel : AppBaseViewModel, ITimelineEntryViewModel
{
    public DelegateCommand<TimelineEntryItemDisplayModel> ViewEventCommand { get; }

    public CustomControls.ITimelineEntryView ViewParams { get; set; }

    public EventViewModel(IBaseServiceContainer baseServiceContainer,
                          ILogService logService,
                          IAuthService authService,
                          IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        // ObservesCanExecute makes Prism re-check enablement whenever the CanExecute property
        // raises a change notification.
        ViewEventCommand = new DelegateCommand<TimelineEntryItemDisplayModel>(
            async (item) => await InvokeAsync(() => ViewEventAsync(item)))
            .ObservesCanExecute(() => CanExecute);
    }

    internal async Task ViewEventAsync(TimelineEntryItemDisplayModel likelyEvent)
    {
        Busy = true;

        // Only blood pressure and pulse oximetry monitoring entries get the recordings-to-take
        // subtitle; every other type gets the likely-event label.
        var isMonitor = likelyEvent.Type == BadgerNotes.Enums.TimelineEntryItemType.BloodPressureMonitoring || likelyEvent.Type == BadgerNotes.Enums.TimelineEntryItemType.PulseOximetryMonitoring;

        // The title joins the descriptor and entry number with one space, so "Event" and "3" give
        // "Event 3".
        var navParams = new NavigationParameters
        {
            { "selectedEventTypeKey", likelyEvent.LikelyEventKey },
            { "selectedEventTypeMetadata", likelyEvent.TimelineEventMetadata },
            { "viewTitle", likelyEvent.EntryDescriptor + " " + likelyEvent.EntryNumberDisplay },
            { "viewSubTitle", isMonitor ? AppResources.TimelineRecordingsToTakeLabel : AppResources.TimelineLikelyEventLabel},
            { "eventType", likelyEvent.Type },
            { "useModalNavigation" , true}
        };

        // The log call is awaited before navigation starts.
        await LogService.LogActivityAsync(ActivityType.ViewLoad, new MotherTimelineEntryViewEvent(likelyEvent.Type.ToString(), likelyEvent.EntryNumberKey, likelyEvent.TimelineDate.StartDateUtc, likelyEvent.TimelineDate.StartDateUtc));
        await Navigation.NavigateAsync(nameof(Views.EventDetailPage), navParams);

        // Busy stays true across both awaits, from logging through navigation.
        Busy = false;
    }
}
