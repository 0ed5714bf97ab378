/*
 * Drives the detail page for one timeline event. OnNavigatedToNewAsync reads the title, subtitle,
 * event metadata, image key and event type from the navigation parameters. When the subtitle marks
 * the event as a recording to take, it also loads the user's earlier blood pressure or pulse
 * oximetry recordings from IHealthRecordingService. The visibility flags are computed from
 * HasError, Busy, EventTypeMetadata, RecordingLabel and the two recording lists, and the setters
 * raise the change notices those flags depend on. Adding or opening a recording navigates modally
 * to AddRecordingPage, and coming back with "pageRefresh" set reloads the matching list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Enums;
using BadgerNotes.Helpers;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.PatientPortal.ServiceModels.HealthRecording;
using Priderel.PatientPortal.ServiceModels.Timeline;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels;

public class EventDetailPageViewModel : BaseExternalLinkViewModel
{
    private readonly IHealthRecordingService _healthRecordingService;
    private readonly IAuthService _authService;

    /// <summary>
    /// Entity whose recordings were last fetched. It is rewritten from the current credentials at
    /// the start of each load, so a change of selected entity is picked up on the next fetch.
    /// </summary>
    private Guid _entityId;

    private string _subTitle;

    private bool _hasError;

    private TimelineEventTypeMetadata _eventTypeMetadata;

    private string _recordingLabel;

    private ImageSource _recordingImage;

    private ImageSource _image;

    private List<HypertensiveBloodPressureRecording> _bloodPressureRecordings;

    private List<PulseOximetryRecording> _pulseOximetryRecordings;

    public string SubTitle
    {
        get
        {
            return _subTitle;
        }
        set
        {
            SetProperty(ref _subTitle, value, "SubTitle");
        }
    }

    /// <summary>
    /// Also raises IsEventVisible, because that flag hides the event whenever an error is set.
    /// </summary>
    public bool HasError
    {
        get
        {
            return _hasError;
        }
        set
        {
            if (SetProperty(ref _hasError, value, "HasError"))
            {
                RaisePropertyChanged("IsEventVisible");
            }
        }
    }

    /// <summary>
    /// A new metadata object re-evaluates the three flags that read it: event, link and description
    /// visibility.
    /// </summary>
    public TimelineEventTypeMetadata EventTypeMetadata
    {
        get
        {
            return _eventTypeMetadata;
        }
        set
        {
            if (SetProperty(ref _eventTypeMetadata, value, "EventTypeMetadata"))
            {
                RaisePropertyChanged("IsEventVisible");
                RaisePropertyChanged("IsLinkVisible");
                RaisePropertyChanged("HasDescription");
            }
        }
    }

    /// <summary>
    /// The label also acts as the mode switch: AddRecording compares it against the two
    /// add-recording resource strings, and a null or empty label hides the recording section.
    /// </summary>
    public string RecordingLabel
    {
        get
        {
            return _recordingLabel;
        }
        set
        {
            if (SetProperty(ref _recordingLabel, value, "RecordingLabel"))
            {
                RaisePropertyChanged("IsRecordingVisible");
            }
        }
    }

    public ImageSource RecordingImage
    {
        get
        {
            return _recordingImage;
        }
        set
        {
            SetProperty(ref _recordingImage, value, "RecordingImage");
        }
    }

    public ImageSource Image
    {
        get
        {
            return _image;
        }
        set
        {
            SetProperty(ref _image, value, "Image");
        }
    }

    public List<HypertensiveBloodPressureRecording> BloodPressureRecordings
    {
        get
        {
            return _bloodPressureRecordings;
        }
        set
        {
            if (SetProperty(ref _bloodPressureRecordings, value, "BloodPressureRecordings"))
            {
                RaisePropertyChanged("HasBloodPressureRecordings");
            }
        }
    }

    public List<PulseOximetryRecording> PulseOximetryRecordings
    {
        get
        {
            return _pulseOximetryRecordings;
        }
        set
        {
            if (SetProperty(ref _pulseOximetryRecordings, value, "PulseOximetryRecordings"))
            {
                RaisePropertyChanged("HasPulseOximetryRecordings");
            }
        }
    }

    /// <summary>
    /// Null and an empty list both give false, so the list section stays hidden until a fetch
    /// returns at least one recording.
    /// </summary>
    public bool HasBloodPressureRecordings
    {
        get
        {
            if (BloodPressureRecordings != null)
            {
                return BloodPressureRecordings.Any();
            }

            return false;
        }
    }

    public bool HasPulseOximetryRecordings
    {
        get
        {
            if (PulseOximetryRecordings != null)
            {
                return PulseOximetryRecordings.Any();
            }

            return false;
        }
    }

    public bool IsRecordingVisible => !string.IsNullOrEmpty(RecordingLabel);

    /// <summary>
    /// True only when no error is set, the view model is not busy and metadata exists; with
    /// metadata present but Busy set, for example, the event stays hidden.
    /// </summary>
    public bool IsEventVisible
    {
        get
        {
            if (!HasError && !base.Busy)
            {
                return EventTypeMetadata != null;
            }

            return false;
        }
    }

    /// <summary>
    /// The link is shown only for metadata with a non-empty URL, and OnNavigatedToNewAsync gives
    /// such metadata a default caption when it has none.
    /// </summary>
    public bool IsLinkVisible
    {
        get
        {
            if (EventTypeMetadata != null)
            {
                return !string.IsNullOrEmpty(EventTypeMetadata.URL);
            }

            return false;
        }
    }

    public bool HasDescription
    {
        get
        {
            if (EventTypeMetadata != null)
            {
                return !string.IsNullOrEmpty(EventTypeMetadata.Description);
            }

            return false;
        }
    }

    public DelegateCommand BackCommand { get; }

    public DelegateCommand AddRecordingCommand { get; }

    public DelegateCommand<HypertensiveBloodPressureRecording> ViewBloodPressureRecordingCommand { get; }

    public DelegateCommand<PulseOximetryRecording> ViewPulseOximetryRecordingCommand { get; }

    public DelegateCommand<string> OpenLinkCommand { get; }

    /// <summary>
    /// Each command wraps its handler in InvokeAsync, and ObservesCanExecute makes Prism re-query
    /// it whenever the CanExecute property raises a change notice.
    /// </summary>
    public EventDetailPageViewModel(IBaseServiceContainer baseServiceContainer, IHealthRecordingService healthRecordingService, ILogService logService, IAuthService authService, IBrowser browser, IDeviceInfo deviceInfo, IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer, logService, authService, browser, deviceInfo, analyticsLogger)
    {
        _healthRecordingService = healthRecordingService;
        _authService = authService;
        BackCommand = new DelegateCommand(async delegate
        {
            await InvokeAsync(async delegate
            {
                await NavigateBack();
            });
        }).ObservesCanExecute(() => CanExecute);
        OpenLinkCommand = (new DelegateCommand<string>(async delegate(string url)
        {
            await InvokeAsync(async delegate
            {
                await OpenLink(url);
            });
        })).ObservesCanExecute(() => CanExecute);
        AddRecordingCommand = new DelegateCommand(async delegate
        {
            await InvokeAsync(async delegate
            {
                await AddRecording();
            });
        }).ObservesCanExecute(() => CanExecute);
        ViewBloodPressureRecordingCommand = (new DelegateCommand<HypertensiveBloodPressureRecording>(async delegate(HypertensiveBloodPressureRecording item)
        {
            await InvokeAsync(async delegate
            {
                await ViewBloodPressureRecording(item);
            });
        })).ObservesCanExecute(() => CanExecute);
        ViewPulseOximetryRecordingCommand = (new DelegateCommand<PulseOximetryRecording>(async delegate(PulseOximetryRecording item)
        {
            await InvokeAsync(async delegate
            {
                await ViewPulseOximetryRecording(item);
            });
        })).ObservesCanExecute(() => CanExecute);
    }

    /// <summary>
    /// Runs on every arrival, but only a back navigation carrying "pageRefresh" reloads anything.
    /// The blood pressure key is checked first, so if both keys are present only that list reloads;
    /// with neither key nothing is fetched.
    /// </summary>
    public override async Task OnNavigatedToAsync(INavigationParameters parameters)
    {
        if (parameters.GetNavigationMode() == NavigationMode.Back && parameters.ContainsKey("pageRefresh"))
        {
            if (parameters.ContainsKey("bloodPressureRecording"))
            {
                await GetPreviousBloodPressureRecordingsAsync().ConfigureAwait(continueOnCapturedContext: false);
            }
            else if (parameters.ContainsKey("pulseOximetryRecording"))
            {
                await GetPreviousPulseOximetryRecordingsAsync().ConfigureAwait(continueOnCapturedContext: false);
            }
        }
    }

    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        if (parameters.ContainsKey("viewTitle"))
        {
            base.Title = (string)parameters["viewTitle"];
        }

        if (parameters.ContainsKey("viewSubTitle"))
        {
            SubTitle = (string)parameters["viewSubTitle"];
        }

        // With no metadata parameter, any existing metadata is kept: HasError becomes true only if
        // none was ever set, and no recordings are loaded.
        if (!parameters.ContainsKey("selectedEventTypeMetadata") || parameters["selectedEventTypeMetadata"] == null)
        {
            HasError = EventTypeMetadata == null;
            base.Busy = false;
            RaisePropertyChanged("IsEventVisible");
            await Task.CompletedTask;
            return;
        }

        TimelineEventTypeMetadata timelineEventTypeMetadata = (TimelineEventTypeMetadata)parameters["selectedEventTypeMetadata"];
        // A URL with no link text gets the default resource text before the metadata is published,
        // so the link always has a caption; a URL that already has text keeps it.
        if (!string.IsNullOrEmpty(timelineEventTypeMetadata.URL) && string.IsNullOrEmpty(timelineEventTypeMetadata.URLLinkText))
        {
            timelineEventTypeMetadata.URLLinkText = AppResources.EventDefaultLinkText;
        }

        EventTypeMetadata = timelineEventTypeMetadata;
        if (parameters.ContainsKey("selectedEventTypeKey"))
        {
            string timelineEventKey = (string)parameters["selectedEventTypeKey"];
            // The "green" variant of the key's image is the header image, while the recording
            // image below uses the same key with an empty variant.
            Image = ImageSource.FromFile(TimelineHelper.GetImageResourceNameFromKey(timelineEventKey, "green"));
            // "eventType" is read without a ContainsKey check, so it has to be sent together with
            // "selectedEventTypeKey" as a TimelineEntryItemType.
            TimelineEntryItemType timelineEntryItemType = (TimelineEntryItemType)parameters["eventType"];
            // Recording features appear only when the subtitle equals the recordings-to-take
            // label, and only for the blood pressure and pulse oximetry types. In every other case
            // RecordingLabel stays unset, which hides the recording section and makes AddRecording
            // do nothing.
            if (SubTitle == AppResources.TimelineRecordingsToTakeLabel)
            {
                RecordingImage = ImageSource.FromFile(TimelineHelper.GetImageResourceNameFromKey(timelineEventKey, string.Empty));
                if (timelineEntryItemType == TimelineEntryItemType.BloodPressureMonitoring)
                {
                    RecordingLabel = AppResources.AddBloodPressureRecording;
                    // ConfigureAwait(false) lets the rest of this method, including the HasError
                    // and Busy updates, continue on whichever thread the fetch completes on.
                    await GetPreviousBloodPressureRecordingsAsync().ConfigureAwait(continueOnCapturedContext: false);
                }
                else if (timelineEntryItemType == TimelineEntryItemType.PulseOximetryMonitoring)
                {
                    RecordingLabel = AppResources.AddPulseOximetryRecording;
                    await GetPreviousPulseOximetryRecordingsAsync().ConfigureAwait(continueOnCapturedContext: false);
                }
            }
        }

        // IsEventVisible is raised explicitly because HasError raises it only when its value
        // changes, while clearing Busy can still alter the result.
        HasError = EventTypeMetadata == null;
        base.Busy = false;
        RaisePropertyChanged("IsEventVisible");
        await Task.CompletedTask;
    }

    /// <summary>
    /// Picks the recording type from the RecordingLabel text, then opens an empty, editable
    /// placeholder through the same method used for existing recordings. Any other label, including
    /// null, does nothing.
    /// </summary>
    internal async Task AddRecording()
    {
        if (RecordingLabel == AppResources.AddBloodPressureRecording)
        {
            // An empty id with no note date is what this page sends for a recording not yet made.
            HypertensiveBloodPressureRecording recordingNote = new HypertensiveBloodPressureRecording(Guid.Empty, null, null, isEditable: true, noteDateTimeUtc: null, default, default);
            await ViewBloodPressureRecording(recordingNote);
        }
        else if (RecordingLabel == AppResources.AddPulseOximetryRecording)
        {
            PulseOximetryRecording recordingNote = new PulseOximetryRecording(Guid.Empty, "Submit a recording", null, isEditable: true, noteDateTimeUtc: null);
            await ViewPulseOximetryRecording(recordingNote);
        }
    }

    /// <summary>
    /// Without internet access this posts an information popup to the main thread and stops.
    /// Otherwise it passes the recording's URL-safe creation time to AddRecordingPage as a modal
    /// page. The navigation is posted to the main thread and not awaited, so Busy is cleared right
    /// after posting rather than when the page opens.
    /// </summary>
    internal async Task ViewPulseOximetryRecording(PulseOximetryRecording recordingNote)
    {
        base.Busy = true;
        if (base.ConnectivityService.NetworkAccess != Microsoft.Maui.Networking.NetworkAccess.Internet)
        {
            base.DeviceService.BeginInvokeOnMainThread(async delegate
            {
                await base.PopupService.ShowInformationPopup(AppResources.AddRecordingOnlineOnly);
            });
            base.Busy = false;
            return;
        }

        NavigationParameters navParams = new NavigationParameters
        {
            { "pulseOximetryRecording", recordingNote.NoteCreatedOnUtcUrlSafe },
            { "useModalNavigation", true }
        };
        base.DeviceService.BeginInvokeOnMainThread(async delegate
        {
            await base.Navigation.NavigateAsync("AddRecordingPage", navParams);
        });

        base.Busy = false;
    }

    /// <summary>
    /// Uses the same connectivity check and parameters as the pulse oximetry version. Here the
    /// navigation is awaited directly, so Busy stays set until NavigateAsync returns.
    /// </summary>
    internal async Task ViewBloodPressureRecording(HypertensiveBloodPressureRecording recordingNote)
    {
        base.Busy = true;
        if (base.ConnectivityService.NetworkAccess != Microsoft.Maui.Networking.NetworkAccess.Internet)
        {
            base.DeviceService.BeginInvokeOnMainThread(async delegate
            {
                await base.PopupService.ShowInformationPopup(AppResources.AddRecordingOnlineOnly);
            });
            base.Busy = false;
        }
        else
        {
            NavigationParameters navParams = new NavigationParameters
            {
                { "bloodPressureRecording", recordingNote.NoteCreatedOnUtcUrlSafe },
                { "useModalNavigation", true }
            };
            await base.Navigation.NavigateAsync("AddRecordingPage", navParams);
            base.Busy = false;
        }
    }

    /// <summary>
    /// Goes back with modal navigation flagged, holding Busy for the whole GoBackAsync call.
    /// </summary>
    internal async Task NavigateBack()
    {
        base.Busy = true;
        NavigationParameters navigationParameters = new NavigationParameters
        {
            { "useModalNavigation", true }
        };
        await base.Navigation.GoBackAsync(navigationParameters);
        base.Busy = false;
    }

    /// <summary>
    /// Offline, this shows a popup and returns before touching Busy or the list, so any earlier
    /// list stays on screen. Online, it fetches the list for the current entity with the current
    /// cancellation token. On any exception it shows an error popup, logs the exception under this
    /// method's name and leaves the previous list in place. Busy is cleared after either outcome.
    /// </summary>
    internal async Task GetPreviousBloodPressureRecordingsAsync()
    {
        if (base.ConnectivityService.NetworkAccess != Microsoft.Maui.Networking.NetworkAccess.Internet)
        {
            base.DeviceService.BeginInvokeOnMainThread(async delegate
            {
                await base.PopupService.ShowInformationPopup(AppResources.ViewRecordingsOnlineOnly);
            });
            return;
        }

        base.Busy = true;
        try
        {
            _entityId = GetEntityId();
            BloodPressureRecordings = (await _healthRecordingService.GetHypertensiveRecordingListAsync(_entityId, GetCurrentCancellationToken())).Recordings;
        }
        catch (Exception ex)
        {
            await base.PopupService.ShowInformationPopup(AppResources.UnabletoViewRecordings);
            await LogService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod("GetPreviousBloodPressureRecordingsAsync"), ex);
        }

        base.Busy = false;
    }

    /// <summary>
    /// Mirrors the blood pressure loader for pulse oximetry recordings, with the same offline,
    /// failure and Busy behaviour.
    /// </summary>
    internal async Task GetPreviousPulseOximetryRecordingsAsync()
    {
        if (base.ConnectivityService.NetworkAccess != Microsoft.Maui.Networking.NetworkAccess.Internet)
        {
            base.DeviceService.BeginInvokeOnMainThread(async delegate
            {
                await base.PopupService.ShowInformationPopup(AppResources.ViewRecordingsOnlineOnly);
            });
            return;
        }

        base.Busy = true;
        try
        {
            _entityId = GetEntityId();
            PulseOximetryRecordings = (await _healthRecordingService.GetPulseOximetryRecordingListAsync(_entityId, GetCurrentCancellationToken())).Recordings;
        }
        catch (Exception ex)
        {
            await base.PopupService.ShowInformationPopup(AppResources.UnabletoViewRecordings);
            await LogService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod("GetPreviousPulseOximetryRecordingsAsync"), ex);
        }

        base.Busy = false;
    }

    /// <summary>
    /// Reads the credentials inside a thread-pool task and blocks on Result until they arrive, then
    /// returns the id of the entity currently selected in them.
    /// </summary>
    private Guid GetEntityId()
    {
        return Task.Run(async () => await _authService.GetCurrentUserCredentials().ConfigureAwait(continueOnCapturedContext: false)).Result.SelectedEntityId;
    }
}
