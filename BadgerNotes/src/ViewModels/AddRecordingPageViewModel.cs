/*
 * Loads one health recording, either blood pressure or pulse oximetry, into an editable form and
 * submits the user's changes. A new navigation carries a "bloodPressureRecording" or
 * "pulseOximetryRecording" parameter whose string value is the key used to fetch that recording.
 * The fetched model is kept in _bpModel or _o2Model, and whichever one is set decides the submit
 * method, the validation target and the key passed back to the previous page. Data goes from the
 * service's DIG view model into the form through MapDigToEForm, and back through MapEFormToDig
 * just before validation and submission. A save that returns a user message opens
 * "HealthRecordingPopup" first; when that popup returns here, OnNavigatedToAsync finishes the trip
 * back.
 */
using Microsoft.Maui.Networking;
using Prism.Commands;
using Prism.Navigation;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Helpers;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.PatientPortal.ServiceModels.HealthRecording;
using Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;

namespace BadgerNotes.ViewModels;

public class AddRecordingPageViewModel : BaseDigEditorViewModel
{
    #region Dependencies

    private readonly IHealthRecordingService _healthRecordingService;
    private readonly IAuthService _authService;
    private readonly IRecordingsHelper _recordingsHelper;
    private readonly IMessageInboxService _inboxService;

    #endregion

    #region ViewModels

    /// <summary>
    /// After a load at most one of these two is set, because OnNavigatedToNewAsync calls only one
    /// loader; every later branch tests _bpModel first.
    /// </summary>
    private HypertensiveBloodPressureRecording _bpModel;
    private PulseOximetryRecording _o2Model;

    #endregion

    #region Properties

    /// <summary>
    /// Holds the navigation parameter's string as given, passed unchanged to the get call and
    /// appended in parentheses to exception log labels.
    /// </summary>
    private string _noteCreatedOnUtcUrlSafe;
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
            // IsRecordingVisible is derived from this label, so it is re-raised only when
            // SetProperty reports a real change.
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
    /// Any non-empty label counts, including one of only spaces.
    /// </summary>
    public bool IsRecordingVisible => !string.IsNullOrEmpty(RecordingLabel);

    #endregion

    #region Constructors

    public AddRecordingPageViewModel(
        IBaseServiceContainer baseServiceContainer,
        IHealthRecordingService healthRecordingService,
        ILogService logService,
        IAuthService authService,
        IRecordingsHelper recordingsHelper,
        ISnapshotRepository snapshotRepository,
        IMessageInboxService inboxService,
        IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, snapshotRepository, analyticsLogger)
    {
        _healthRecordingService = healthRecordingService;
        _authService = authService;
        _recordingsHelper = recordingsHelper;
        _inboxService = inboxService;

        // Cancel goes through the base InvokeAsync wrapper and is enabled only while CanExecute is
        // true.
        CancelCommand = new DelegateCommand(async () => { await InvokeAsync(NavigateBack); }).ObservesCanExecute(() => CanExecute);
        // ObservesProperty re-evaluates the can-execute lambda whenever FormHasChanges or
        // CanExecute raises a change, so Save needs both to be true.
        SaveCommand = new DelegateCommand(async () => await SaveRecording(), () => FormHasChanges && CanExecute)
            .ObservesProperty(() => FormHasChanges)
            .ObservesProperty(() => CanExecute);

        // In this class, submission happens only through SaveCommand.
        DigAutoSave = false;
    }

    #endregion

    #region On Navigation

    /// <summary>
    /// Drops both recordings before the base teardown runs.
    /// </summary>
    public override void Destroy()
    {
        _bpModel = null;
        _o2Model = null;
        base.Destroy();
    }

    public override async Task OnNavigatedToAsync(INavigationParameters parameters)
    {
        // Acts only on a back navigation that carries "isFromRecordingPopup"; any other arrival,
        // including the first one, returns here at once.
        if ((parameters.GetNavigationMode() != NavigationMode.Back) || !parameters.ContainsKey("isFromRecordingPopup")) return;

        // Marks the form as saved before leaving, the same as the direct-success path in the
        // submit methods.
        FormHasChanges = false;

        // The loaded model picks the key: after a blood pressure save _bpModel is set, so
        // "bloodPressureRecording" is sent; if _bpModel is null, "pulseOximetryRecording" is sent
        // even when neither model was loaded.
        var value = _bpModel == null ? "pulseOximetryRecording" : "bloodPressureRecording";

        // Same parameter set that SubmitBPRecording and SubmitO2Recording send when no popup is
        // needed.
        NavigationParameters _params = new NavigationParameters
        {
            { "pageRefresh", string.Empty },
            { value, string.Empty },
            { "useModalNavigation", true },
        };

        await Navigation.GoBackAsync(_params);
    }

    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        // Loads only on a new navigation; if both keys are present, the blood pressure key wins
        // because it is tested first.
        if (parameters.GetNavigationMode() == NavigationMode.New)
        {
            if (parameters.ContainsKey("bloodPressureRecording"))
            {
                // The parameter value must be a string, or the cast throws before any loading
                // starts.
                _noteCreatedOnUtcUrlSafe = (string)parameters["bloodPressureRecording"];
                await ViewBloodPressureRecording().ConfigureAwait(false);
            }
            else if (parameters.ContainsKey("pulseOximetryRecording"))
            {
                _noteCreatedOnUtcUrlSafe = (string)parameters["pulseOximetryRecording"];
                await ViewPulseOximetryRecording().ConfigureAwait(false);
            }
        }

        // Cleared on every path, including navigations that load nothing.
        Busy = false;

        await Task.CompletedTask;
    }

    internal async Task ViewPulseOximetryRecording()
    {
        Busy = true;

        // Loading needs internet; when offline, the popup is queued on the main thread and the
        // method returns with the form left empty.
        if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            DeviceService.BeginInvokeOnMainThread(async () =>
            {
                await PopupService.ShowInformationPopup(AppResources.AddRecordingOnlineOnly);
            });
            Busy = false;
            return;
        }

        try
        {
            var user = await _authService.GetCurrentUserCredentials().ConfigureAwait(false);
            // Fetched for the entity currently selected in the user's credentials.
            var recording = await _healthRecordingService.GetPulseOximetryRecordingAsync(user.SelectedEntityId, _noteCreatedOnUtcUrlSafe, GetCurrentCancellationToken()).ConfigureAwait(false);

            // A recording is shown only when it has a DIG view model; otherwise a non-blank
            // ErrorReason is shown and the page closes. If both are missing, nothing happens and
            // the form stays empty.
            if (recording.DIGViewModel != null)
            {
                _o2Model = recording;

                // Non-editable recordings open read-only under their own title; editable ones get
                // the generic add-a-recording title.
                IsDigReadonly = !_o2Model.IsEditable;
                Title = IsDigReadonly ? _o2Model.Title : AppResources.AddARecording;

                await MapDigToEForm(_o2Model.DIGViewModel);
            }
            else if (!string.IsNullOrWhiteSpace(recording.ErrorReason))
            {
                // Busy is cleared inside the callback too, because the outer Busy = false runs
                // without waiting for this queued popup and navigation.
                DeviceService.BeginInvokeOnMainThread(async () =>
                {
                    Busy = false;
                    await PopupService.ShowInformationPopup(recording.ErrorReason);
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
            // The log label is the helper's result followed by the recording key in parentheses,
            // so a failure can be traced to the key that caused it.
            await LogService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod() + "(" + _noteCreatedOnUtcUrlSafe + ")", ex).ConfigureAwait(false);
            DeviceService.BeginInvokeOnMainThread(async () =>
            {
                await PopupService.ShowInformationPopup(AppResources.ViewRecordingError);
            });
        }

        Busy = false;
    }

    /// <summary>
    /// Mirrors ViewPulseOximetryRecording but calls GetHypertensiveRecordingAsync and stores the
    /// result in _bpModel.
    /// </summary>
    internal async Task ViewBloodPressureRecording()
    {
        Busy = true;

        if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            DeviceService.BeginInvokeOnMainThread(async () =>
            {
                await PopupService.ShowInformationPopup(AppResources.AddRecordingOnlineOnly);
            });
            Busy = false;
            return;
        }

        try
        {
            var user = await _authService.GetCurrentUserCredentials().ConfigureAwait(false);
            var recording = await _healthRecordingService.GetHypertensiveRecordingAsync(user.SelectedEntityId, _noteCreatedOnUtcUrlSafe, GetCurrentCancellationToken());

            if (recording.DIGViewModel != null)
            {
                _bpModel = recording;

                IsDigReadonly = !_bpModel.IsEditable;
                Title = IsDigReadonly ? _bpModel.Title : AppResources.AddARecording;

                await MapDigToEForm(_bpModel.DIGViewModel);
            }
            else if (!string.IsNullOrWhiteSpace(recording.ErrorReason))
            {
                DeviceService.BeginInvokeOnMainThread(async () =>
                {
                    Busy = false;
                    await PopupService.ShowInformationPopup(recording.ErrorReason);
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
            await LogService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod() + "(" + _noteCreatedOnUtcUrlSafe + ")", ex).ConfigureAwait(false);
            DeviceService.BeginInvokeOnMainThread(async () =>
            {
                await PopupService.ShowInformationPopup(AppResources.ViewRecordingError);
            });
        }

        Busy = false;
    }

    internal async Task SaveRecording()
    {
        // Checked before Busy is set, so an invalid form returns without any busy flicker.
        if (!IsFormValid()) { return; }

        Busy = true;

        // Saving also needs internet; here the popup is awaited directly rather than queued.
        if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            await PopupService.ShowInformationPopup(AppResources.SubmitRecordingError);
            Busy = false;
            return;
        }

        // Raised before and after the submit so views bound to IsEditorVisible re-read it around
        // the Busy changes.
        RaisePropertyChanged(nameof(IsEditorVisible));

        // Blood pressure takes precedence; with no model loaded nothing is sent and only Busy is
        // reset.
        if (_bpModel != null)
        {
            await SubmitBPRecording().ConfigureAwait(false);
        }
        else if (_o2Model != null)
        {
            await SubmitO2Recording().ConfigureAwait(false);
        }

        Busy = false;
        RaisePropertyChanged(nameof(IsEditorVisible));

    }

    internal async Task SubmitBPRecording()
    {
        // Form values must be copied into the DIG first, because IsValid and the service both read
        // the DIG, not the form.
        MapEFormToDig(_bpModel.DIGViewModel);

        try
        {
            // An invalid recording returns here with nothing sent and no message from this method.
            if (await IsValid())
            {

                var user = await _authService.GetCurrentUserCredentials().ConfigureAwait(false);
                var response = await _healthRecordingService.SetHypertensiveRecordingAsync(user.SelectedEntityId, _bpModel, GetCurrentCancellationToken()).ConfigureAwait(false);

                // There are four outcomes. Success with a message refreshes the inbox counter and
                // opens the popup while staying on this page. Success without a message goes back
                // with a refresh. Failure without a message shows a confirm popup and stays.
                // Failure with a message shows it and leaves.
                if (response.Success)
                {
                    DeviceService.BeginInvokeOnMainThread(async () =>
                    {
                        if (!string.IsNullOrEmpty(response.UserMessage))
                        {
                            _inboxService.RefreshMessageCounter();
                            NavigationParameters param = new()
                            {
                                { "recordingResponseSeverity", response.Severity },
                                { "recordingResponseMessagey", response.UserMessage },
                            };

                            // The page stays on the stack; OnNavigatedToAsync completes the return
                            // when the popup navigates back with "isFromRecordingPopup".
                            await Navigation.NavigateAsync("HealthRecordingPopup", param);
                        }
                        else
                        {
                            FormHasChanges = false;
                            NavigationParameters _params = new()
                            {
                                { "pageRefresh", string.Empty },
                                { "bloodPressureRecording", string.Empty },
                                { "useModalNavigation", true },
                            };
                            await Navigation.GoBackAsync(_params);
                        }
                    });
                }
                else
                {
                    DeviceService.BeginInvokeOnMainThread(async () =>
                    {
                        // With no server message, the page stays open so the user can retry the
                        // save.
                        if (string.IsNullOrEmpty(response.UserMessage))
                        {
                            await PopupService.ShowConfirmPopup(AppResources.SubmitRecordingError);
                        }
                        else
                        {
                            // A server-supplied failure message closes the page after it is shown,
                            // with the form marked unchanged.
                            FormHasChanges = false;
                            await PopupService.ShowInformationPopup(response.UserMessage);
                            NavigationParameters _params = new()
                            {
                                { "useModalNavigation", true },
                            };
                            await Navigation.GoBackAsync(_params);
                        }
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
    /// Same flow as SubmitBPRecording, except that any failed response shows the generic submit
    /// error and keeps the page open, whatever UserMessage holds.
    /// </summary>
    internal async Task SubmitO2Recording()
    {
        MapEFormToDig(_o2Model.DIGViewModel);

        try
        {
            if (await IsValid())
            {
                var user = await _authService.GetCurrentUserCredentials().ConfigureAwait(false);
                var response = await _healthRecordingService.SetPulseOximetryRecordingAsync(user.SelectedEntityId, _o2Model, GetCurrentCancellationToken()).ConfigureAwait(false);

                if (response.Success)
                {
                    DeviceService.BeginInvokeOnMainThread(async () =>
                    {
                        if (!string.IsNullOrEmpty(response.UserMessage))
                        {
                            _inboxService.RefreshMessageCounter();
                            NavigationParameters param = new()
                            {
                                { "recordingResponseSeverity", response.Severity },
                                { "recordingResponseMessagey", response.UserMessage },
                            };

                            await Navigation.NavigateAsync("HealthRecordingPopup", param);
                        }
                        else
                        {
                            FormHasChanges = false;
                            NavigationParameters _params = new()
                            {
                                { "pageRefresh", string.Empty },
                                { "pulseOximetryRecording", string.Empty },
                                { "useModalNavigation", true },
                            };
                            await Navigation.GoBackAsync(_params);
                        }
                    });
                }
                else
                {
                    DeviceService.BeginInvokeOnMainThread(async () =>
                    {
                        await PopupService.ShowInformationPopup(AppResources.SubmitRecordingError);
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
    /// Validates the loaded model's DIG, blood pressure first; with neither loaded, the helper is
    /// given null.
    /// </summary>
    internal async Task<bool> IsValid()
    {
        DataItemGroupViewModel viewModel = null;

        if (_bpModel != null)
        {
            viewModel = _bpModel.DIGViewModel;
        }
        else if (_o2Model != null)
        {
            viewModel = _o2Model.DIGViewModel;
        }

        return await _recordingsHelper.IsRecordingValid(viewModel);
    }

    /// <summary>
    /// Null or empty input returns true; otherwise only ASCII '0' to '9' pass, so "120" gives true
    /// and "12.5" gives false at the '.'.
    /// </summary>
    private bool IsDigitsOnly(string str)
    {
        if (!string.IsNullOrEmpty(str))
        {
            foreach (char c in str)
            {
                if (c < '0' || c > '9')
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Holds Busy during the modal back navigation and clears it once GoBackAsync completes.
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
