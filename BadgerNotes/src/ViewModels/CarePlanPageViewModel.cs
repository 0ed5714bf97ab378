using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BadgerNotes.Helpers;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Models.MessageTypes;
using BadgerNotes.Models.Timeline;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Microsoft.Maui.Networking;
using Priderel.PatientPortal.ServiceModels.BabiesTimeline;
using Priderel.PatientPortal.ServiceModels.Timeline;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;

namespace BadgerNotes.ViewModels;

/// <summary>
/// The first tab of the main tabs: the care record's timeline and its babies' timelines, or, while
/// a maternity record is waiting for its booking and its care location takes pre-booking
/// questionnaires, the questionnaire and the upcoming appointments. The bell opens the message
/// inbox with its unread count.
/// </summary>
public class CarePlanPageViewModel : AppBaseViewModel
{
    private readonly IContainerProvider _containerProvider;
    private readonly IBabyService _babyService;
    private readonly IAppointmentService _appointmentService;
    private readonly IMessageInboxService _messageInboxService;
    private readonly IPreferencesService _preferencesService;
    private readonly IMotherRegistrationService _motherRegistrationService;
    private readonly IEventAggregator _eventAggregator;

    private Guid _pregnancyEntityId;
    private CareRecordType _careRecordType = CareRecordType.MaternityNotes;
    private List<BabyModel> _babies;
    private bool _showNotificationBell;
    private int _unreadMessages;
    private double _badgeWidthRequest = 20;
    private bool _showTimeline;
    private bool _showPreBooking;
    private bool _showQuestionnaireLink;
    private bool _showPreBookingDisabledMessage;
    private List<AppointmentDisplayModel> _appointments = new();
    private bool _hasError;

    public Guid PregnancyEntityId
    {
        get => _pregnancyEntityId;
        set => SetProperty(ref _pregnancyEntityId, value);
    }

    public CareRecordType CareRecordType
    {
        get => _careRecordType;
        set => SetProperty(ref _careRecordType, value);
    }

    /// <summary>
    /// A new list (even an empty one) is assigned on each load, which is what makes the page build
    /// the timelines again.
    /// </summary>
    public List<BabyModel> Babies
    {
        get => _babies;
        set => SetProperty(ref _babies, value);
    }

    /// <summary>
    /// The record's own timeline: the pregnancy's, or the baby diary's for a baby diary record.
    /// </summary>
    public TimelineViewModel PregnancyTimeline { get; private set; }

    public List<TimelineViewModel> BabyTimelines { get; private set; } = new();

    /// <summary>
    /// Set once the record is known; the bell stays hidden until then.
    /// </summary>
    public bool ShowNotificationBell
    {
        get => _showNotificationBell;
        set => SetProperty(ref _showNotificationBell, value);
    }

    public bool HasUnreadMessages => _unreadMessages > 0;

    public string UnreadMessagesCount => _unreadMessages.ToString();

    /// <summary>
    /// Written by the page as its layout changes.
    /// </summary>
    public double BadgeWidthRequest
    {
        get => _badgeWidthRequest;
        set => SetProperty(ref _badgeWidthRequest, value);
    }

    /// <summary>
    /// True when the record has been booked, so its registration details can no longer change.
    /// </summary>
    public bool IsReadonly { get; private set; }

    public bool ShowTimeline
    {
        get => _showTimeline;
        set => SetProperty(ref _showTimeline, value);
    }

    public bool ShowPreBooking
    {
        get => _showPreBooking;
        set => SetProperty(ref _showPreBooking, value);
    }

    public bool ShowQuestionnaireLink
    {
        get => _showQuestionnaireLink;
        set => SetProperty(ref _showQuestionnaireLink, value);
    }

    /// <summary>
    /// Shown in place of the link once the questionnaire has been sent and can no longer be edited.
    /// </summary>
    public bool ShowPreBookingDisabledMessage
    {
        get => _showPreBookingDisabledMessage;
        set => SetProperty(ref _showPreBookingDisabledMessage, value);
    }

    public List<AppointmentDisplayModel> Appointments
    {
        get => _appointments;
        set
        {
            if (SetProperty(ref _appointments, value))
                RaisePropertyChanged(nameof(ShowAppointments));
        }
    }

    public bool ShowAppointments => Appointments.Any();

    /// <summary>
    /// Set when the upcoming appointments the pre-booking card lists could not be read.
    /// </summary>
    public bool HasError
    {
        get => _hasError;
        set => SetProperty(ref _hasError, value);
    }

    public DelegateCommand OpenMessageInboxCommand { get; }

    public DelegateCommand NavigateToPreBookingQuestionnairePageCommand { get; }

    public DelegateCommand<AppointmentDisplayModel> ViewAppointmentCommand { get; }

    public CarePlanPageViewModel(IBaseServiceContainer baseServiceContainer,
                                 ILogService logService,
                                 IAuthService authService,
                                 IContainerProvider containerProvider,
                                 IBabyService babyService,
                                 IAppointmentService appointmentService,
                                 IMessageInboxService messageInboxService,
                                 IPreferencesService preferencesService,
                                 IMotherRegistrationService motherRegistrationService,
                                 IEventAggregator eventAggregator,
                                 IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        _containerProvider = containerProvider;
        _babyService = babyService;
        _appointmentService = appointmentService;
        _messageInboxService = messageInboxService;
        _preferencesService = preferencesService;
        _motherRegistrationService = motherRegistrationService;
        _eventAggregator = eventAggregator;

        OpenMessageInboxCommand = new DelegateCommand(async () => await InvokeAsync(OpenMessageInboxAsync)).ObservesCanExecute(() => CanExecute);
        NavigateToPreBookingQuestionnairePageCommand = new DelegateCommand(async () => await InvokeAsync(OpenPreBookingQuestionnaireAsync)).ObservesCanExecute(() => CanExecute);
        ViewAppointmentCommand = new DelegateCommand<AppointmentDisplayModel>(async item => await InvokeAsync(() => ViewAppointmentAsync(item))).ObservesCanExecute(() => CanExecute);

        _eventAggregator.GetEvent<RefreshNotificationBadgeMsg>().Subscribe(OnRefreshNotificationBadge);
    }

    /// <summary>
    /// The tab gets the main tabs' parameters on its first arrival and again when another care
    /// record is chosen; the same record is not loaded twice. A page that closes with
    /// "pageRefresh" (the pre-booking questionnaire) loads the record again.
    /// </summary>
    public override async Task OnNavigatedToAsync(INavigationParameters parameters)
    {
        if (parameters.ContainsKey("selectedEntityId"))
        {
            var entityId = (Guid)parameters["selectedEntityId"];
            var careRecordType = parameters.ContainsKey("careRecordType") ? (CareRecordType)parameters["careRecordType"] : CareRecordType;
            if (entityId == PregnancyEntityId && careRecordType == CareRecordType)
                return;

            ReleaseCurrentCancellationToken();
            PregnancyEntityId = entityId;
            CareRecordType = careRecordType;
            await LoadDataAsync();
        }
        else if (parameters.GetNavigationMode() == NavigationMode.Back && parameters.ContainsKey("pageRefresh"))
        {
            await LoadDataAsync();
        }
    }

    public override void Destroy()
    {
        _eventAggregator.GetEvent<RefreshNotificationBadgeMsg>().Unsubscribe(OnRefreshNotificationBadge);
        base.Destroy();
    }

    /// <summary>
    /// Called by the page when the babies change: makes a timeline for each baby and starts loading
    /// every timeline the page shows; each shows its own progress while the page shows them.
    /// </summary>
    public Task UpdateBabyTimelines()
    {
        BabyTimelines = (Babies ?? new()).Select(baby => CreateTimeline(TimelineType.Baby, baby.BabyEntityId, baby.BabyFirstname)).ToList();

        if (ShowTimeline)
        {
            foreach (var timeline in BabyTimelines.Prepend(PregnancyTimeline))
                _ = timeline.LoadTimelineAsync();
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// The timelines hold no editors or expanded sections, so nothing is left open to save when the
    /// tab changes.
    /// </summary>
    public Task SaveAndCloseExpandableTabs() => Task.CompletedTask;

    internal async Task LoadDataAsync()
    {
        Busy = true;
        HasError = false;
        var token = GetCurrentCancellationToken();

        Title = CareRecordType == CareRecordType.BabyDiary ? AppResources.TimelinePageTitle : AppResources.CarePlanPageTitle;
        ShowNotificationBell = true;
        await RefreshUnreadMessagesAsync(token);

        // Only a maternity record has a booking to wait for.
        var isPreBooking = false;
        IsReadonly = true;
        if (CareRecordType == CareRecordType.MaternityNotes)
        {
            var preferences = await _preferencesService.GetMaternityPreferencesAsync(PregnancyEntityId, token);
            var bookedDetails = await _motherRegistrationService.GetMotherBookedDetailsAsync(PregnancyEntityId, token);
            IsReadonly = bookedDetails?.DigIsReadOnly ?? false;
            isPreBooking = preferences?.CareLocationPreferences?.MatNotesPrebookingEnabled == true && !IsReadonly;
        }

        if (isPreBooking)
        {
            var registration = ConnectivityService.NetworkAccess == NetworkAccess.Internet
                ? await _motherRegistrationService.GetMotherRegistrationDetailsAsync(PregnancyEntityId, token)
                : null;
            var questionnaireSent = registration?.Container?.DigIsReadOnly == true;
            // Appointments are not kept on the phone: offline, or when the server fails, they cannot be shown.
            var response = await _appointmentService.GetUpcomingAppointmentsAsync(PregnancyEntityId, token);
            var upcoming = response?.Container?.Appointments ?? new();

            HasError = response == null;
            ShowQuestionnaireLink = !questionnaireSent;
            ShowPreBookingDisabledMessage = questionnaireSent;
            // A cancelled appointment reads cancelled, as on the timeline.
            Appointments = upcoming.Select((appointment, index) => new AppointmentDisplayModel(appointment, TimelineHelper.AppointmentCaption(appointment), index == upcoming.Count - 1)).ToList();
        }

        if (token.IsCancellationRequested)
            return;

        ShowPreBooking = isPreBooking;
        ShowTimeline = !isPreBooking;
        PregnancyTimeline = CreateTimeline(CareRecordType == CareRecordType.BabyDiary ? TimelineType.Neonatal : TimelineType.PregPlanner, Guid.Empty, null);

        // The babies' timelines belong to a pregnancy; a baby diary record is the baby's own.
        var babies = CareRecordType == CareRecordType.MaternityNotes && ShowTimeline
            ? (await _babyService.GetPregnancyBabiesAsync(PregnancyEntityId, token))?.Babies
            : null;
        Busy = false;
        Babies = babies ?? new();
    }

    private TimelineViewModel CreateTimeline(TimelineType timelineType, Guid babyEntityId, string title)
    {
        var timeline = _containerProvider.Resolve<TimelineViewModel>();
        timeline.TimelineType = timelineType;
        timeline.PregnancyEntityId = PregnancyEntityId;
        timeline.BabyEntityId = babyEntityId;
        timeline.Title = title;
        return timeline;
    }

    // A refresh that is asked for (a push message, a recording's result) reads the inbox from the
    // server again, however recently it was read.
    private async void OnRefreshNotificationBadge()
    {
        await InvokeAsync(() => RefreshUnreadMessagesAsync(GetCurrentCancellationToken(), forceRefresh: true));
    }

    private async Task RefreshUnreadMessagesAsync(CancellationToken token, bool forceRefresh = false)
    {
        _unreadMessages = await _messageInboxService.GetUnreadMessageCount(PregnancyEntityId, token, forceRefresh);
        RaisePropertyChanged(nameof(HasUnreadMessages));
        RaisePropertyChanged(nameof(UnreadMessagesCount));
    }

    internal async Task OpenMessageInboxAsync()
    {
        Busy = true;

        var navParams = new NavigationParameters
        {
            { "selectedEntityId", PregnancyEntityId },
            { "useModalNavigation", true }
        };
        await Navigation.NavigateAsync("MessageInboxPage", navParams);

        Busy = false;
    }

    internal async Task OpenPreBookingQuestionnaireAsync()
    {
        Busy = true;

        // The questionnaire is read from and sent to the server.
        if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            await PopupService.ShowInformationPopup(AppResources.GeneralOfflineWarning);
            Busy = false;
            return;
        }

        var navParams = new NavigationParameters
        {
            { "selectedEntityId", PregnancyEntityId },
            { "useModalNavigation", true }
        };
        await Navigation.NavigateAsync("NavigationPage/PreBookingModifyPage", navParams);

        Busy = false;
    }

    internal async Task ViewAppointmentAsync(AppointmentDisplayModel item)
    {
        Busy = true;

        // The detail page loads from the network.
        if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            await PopupService.ShowInformationPopup(AppResources.AppointmentOfflineWarning);
            Busy = false;
            return;
        }

        var navParams = new NavigationParameters
        {
            { "selectedEntityId", PregnancyEntityId },
            { "selectedAppointmentId", item.Appointment.NoteSessionID },
            { "viewTitle", item.Caption },
            { "viewSubTitle", AppResources.BookedAppointment },
            { "useModalNavigation", true }
        };
        await Navigation.NavigateAsync("AppointmentDetailPage", navParams);

        Busy = false;
    }
}
