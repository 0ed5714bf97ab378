/*
 * Shows and submits a combined blood pressure and urinalysis recording, identified by an entity id
 * and a date-time key received through navigation. On a new navigation carrying
 * "selectedEntityId", both values are stored and LoadData fetches the recording, keeps it in
 * _model and maps its DIG view model into the form. A null result closes the page. Saving checks
 * the form and connectivity, copies the form back into the DIG, validates it with the recordings
 * helper and submits it. A true response goes back with "bloodPressureUrinalysisSubmitted"; false
 * keeps the page open and shows a before-appointment error. Unlike the single-recording page, the
 * entity id comes from the navigation parameters rather than the signed-in user's credentials.
 */
using Prism.Commands;
using Prism.Navigation;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Helpers;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.PatientPortal.ServiceModels.HealthRecording;
using Priderel.PatientPortal.ServiceModels.PregnancyPlanner;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Microsoft.Maui.Networking;

namespace BadgerNotes.ViewModels;

public class AddUrinalysisAndBPRecordingPageViewModel : BaseDigEditorViewModel
{
    #region Dependencies

    private readonly IHealthRecordingService _healthRecordingService;
    private readonly IRecordingsHelper _recordingsHelper;

    #endregion

    #region ViewModels

    /// <summary>
    /// Null until LoadData succeeds; SubmitUrinalysisBPRecording dereferences it, so saving relies
    /// on a prior successful load.
    /// </summary>
    private BloodPressureUrinalysisRecording _model;

    #endregion

    #region Properties

    /// <summary>
    /// Both values are set together from navigation parameters and reused unchanged for the load
    /// and the submit.
    /// </summary>
    private Guid _entityId;
    private string _datetimeUtcUrlSafe;

    private string _subTitle;
    public string SubTitle
    {
        get => _subTitle;
        set
        {
            SetProperty(ref _subTitle, value);
        }
    }

    private string _recordingLabel;
    public string RecordingLabel
    {
        get => _recordingLabel;
        set
        {
            if (SetProperty(ref _recordingLabel, value))
                RaisePropertyChanged(nameof(IsRecordingVisible));
        }
    }

    private ImageSource _recordingImage;
    public ImageSource RecordingImage
    {
        get => _recordingImage;
        set
        {
            SetProperty(ref _recordingImage, value);
        }
    }

    private ImageSource _image;
    public ImageSource Image
    {
        get => _image;
        set
        {
            SetProperty(ref _image, value);
        }
    }

    /// <summary>
    /// Changing the list re-raises HasPreviousRecordings, which derives from it.
    /// </summary>
    private List<HypertensiveBloodPressureRecording> _previousRecordings;
    public List<HypertensiveBloodPressureRecording> PreviousRecordings
    {
        get { return _previousRecordings; }
        set
        {
            if (SetProperty(ref _previousRecordings, value))
                RaisePropertyChanged(nameof(HasPreviousRecordings));
        }
    }

    /// <summary>
    /// Any non-null list counts, even an empty one.
    /// </summary>
    public bool HasPreviousRecordings => PreviousRecordings != null;

    public bool IsRecordingVisible => !string.IsNullOrEmpty(RecordingLabel);

    #endregion

    #region Constructors

    public AddUrinalysisAndBPRecordingPageViewModel(
       IBaseServiceContainer baseServiceContainer,
       IHealthRecordingService healthRecordingService,
       ILogService logService,
       IAuthService authService,
       IRecordingsHelper recordingsHelper,
       ISnapshotRepository snapshotRepository,
       IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, snapshotRepository, analyticsLogger)
    {
        _healthRecordingService = healthRecordingService;
        _recordingsHelper = recordingsHelper;

        // Cancel runs through the base InvokeAsync wrapper; Save is enabled only when the form has
        // changes and CanExecute is true, and is re-evaluated when either property changes.
        CancelCommand = new DelegateCommand(async () => { await InvokeAsync(NavigateBack); }).ObservesCanExecute(() => CanExecute);
        SaveCommand = new DelegateCommand(async () => await SaveRecording(), () => FormHasChanges && CanExecute)
            .ObservesProperty(() => FormHasChanges)
            .ObservesProperty(() => CanExecute);

        DigAutoSave = false;
    }

    #endregion

    #region Navigation

    public override void Destroy()
    {
        _model = null;
        base.Destroy();
    }

    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        if (parameters.GetNavigationMode() == NavigationMode.New)
        {
            if (parameters.ContainsKey("selectedEntityId"))
            {
                // The value must be a boxed Guid, and the date-time value must be a string, or the
                // casts throw.
                _entityId = (Guid)parameters["selectedEntityId"];
                _datetimeUtcUrlSafe = (string)parameters["bloodPressureUrinalysisDateTime"];

                // Runs the load through the base InvokeAsync wrapper.
                await InvokeAsync(async () => { await LoadData().ConfigureAwait(false); });
            }
            // Reached for every new navigation, whether or not a load ran.
            Busy = false;
            await Task.CompletedTask;
        }
    }

    internal async Task LoadData()
    {
        // Checked before Busy is set, so the offline path leaves Busy untouched and shows only the
        // online-only popup.
        if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            DeviceService.BeginInvokeOnMainThread(async () =>
            {
                await PopupService.ShowInformationPopup(AppResources.AddRecordingOnlineOnly);
            });
            return;
        }

        Busy = true;
        try
        {
            var recording = await _healthRecordingService.GetBloodPressureUrinalysisRecordingAsync(_entityId, _datetimeUtcUrlSafe, GetCurrentCancellationToken()).ConfigureAwait(false);
            // A null result closes the page without any message.
            if (recording != null)
            {
                _model = recording;

                IsDigReadonly = !_model.IsEditable;
                Title = IsDigReadonly ? _model.Title : AppResources.AddARecording;

                await MapDigToEForm(_model.DIGViewModel);
            }
            else
            {
                DeviceService.BeginInvokeOnMainThread(async () =>
                {
                    NavigationParameters _params = new()
                    {
                        { "useModalNavigation", true },
                    };
                    await Navigation.GoBackAsync(_params);
                });
            }
        }
        catch (Exception ex)
        {
            // Load failures are logged with the date-time key appended and then reported with the
            // generic submit error text.
            await LogService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod() + "(" + _datetimeUtcUrlSafe + ")", ex).ConfigureAwait(false);
            await PopupService.ShowInformationPopup(AppResources.SubmitRecordingError);
        }

        Busy = false;
    }

    internal async Task SaveRecording()
    {
        // An invalid form returns before Busy or connectivity are touched.
        if (!IsFormValid())
        {
            return;
        }

        Busy = true;

        if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            await PopupService.ShowInformationPopup(AppResources.SubmitRecordingError);
            Busy = false;
            return;
        }
        else
        {
            Busy = true;

            // Raised before and after the submit so views bound to IsEditorVisible re-read it
            // around the Busy changes.
            RaisePropertyChanged(nameof(IsEditorVisible));
            await SubmitUrinalysisBPRecording().ConfigureAwait(false);
            Busy = false;
            RaisePropertyChanged(nameof(IsEditorVisible));
        }
    }

    internal async Task SubmitUrinalysisBPRecording()
    {
        // The DIG must hold the form's values before the helper validates it and the service sends
        // _model.
        MapEFormToDig(_model.DIGViewModel);

        try
        {
            // An invalid recording ends here with nothing sent.
            if (await _recordingsHelper.IsRecordingValid(_model.DIGViewModel))
            {
                var response = await _healthRecordingService.SetBloodPressureUrinalysisRecordingAsync(_entityId, _model, GetCurrentCancellationToken()).ConfigureAwait(false);
                // The service reports only true or false; false shows the before-appointment
                // message and keeps the page and its edits.
                if (response == true)
                {
                    DeviceService.BeginInvokeOnMainThread(async () =>
                    {
                        // Marks the form as saved before returning, with a flag for the previous
                        // page to see that a submission happened.
                        FormHasChanges = false;
                        NavigationParameters _params = new()
                        {
                            { "bloodPressureUrinalysisSubmitted", string.Empty },
                            { "useModalNavigation", true },
                        };
                        await Navigation.GoBackAsync(_params);
                    });
                }
                else
                {
                    DeviceService.BeginInvokeOnMainThread(async () =>
                    {
                        await PopupService.ShowInformationPopup(AppResources.SubmitRecordingErrorBeforeAppointment);
                    });
                }
            }
        }
        catch (Exception ex)
        {
            await LogService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(), ex).ConfigureAwait(false);
            DeviceService.BeginInvokeOnMainThread(async () =>
            {
                await PopupService.ShowInformationPopup(AppResources.SubmitRecordingError);
            });
        }
    }

    /// <summary>
    /// Busy is set while the modal back navigation runs and cleared after GoBackAsync completes.
    /// </summary>
    internal async Task NavigateBack()
    {
        Busy = true;

        NavigationParameters _params = new()
        {
            { "useModalNavigation", true },
        };

        await Navigation.GoBackAsync(_params);

        Busy = false;
    }

    #endregion
}
