/*
 * On arrival the page reads the entry's keys from the navigation parameters. It loads the diary
 * text, only for a pregnancy week, and the photo. ShowImage turns the photo bytes into the bound
 * image. ShowOptionsAsync sends a photo choice to AddPhotoAsync or DeletePhotoAsync, and
 * EditDiaryEntryAsync saves edited text. Each of these sets _hasChanges only after the server
 * accepts the change, and NavigateBack reads that flag. Every server call after arrival reuses the
 * pregnancy id, linked id, entry number and timeline type stored by OnNavigatedToNewAsync.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BadgerNotes.Enums;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using Priderel.PatientPortal.ServiceModels.PregnancyPlanner;
using Priderel.PatientPortal.ServiceModels.Timeline;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Priderel.Shared.Mobile.Framework.Popup.Enums;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels;

/// <summary>
/// A timeline entry's photo and, for a pregnancy week, its diary entry. A photo is taken or picked,
/// cropped and sent to the server, or deleted; the diary text is edited in the text editor and
/// saved. Going back after a change asks the timeline to load again.
/// </summary>
public class DiaryPageViewModel : AppBaseViewModel
{
    private readonly IPregnancyPlannerService _pregnancyPlannerService;
    private readonly ITimelineService _timelineService;
    private readonly ICameraService _cameraService;

    private Guid _pregnancyEntityId;
    /// <summary>
    /// Sent with the pregnancy id to every image call: download, update and delete.
    /// </summary>
    private Guid _linkedEntityId;
    private TimelineType _timelineType;
    /// <summary>
    /// The entry number from "carePlanEntryNumber". It keys both the diary text and the photo.
    /// </summary>
    private int _entryNumberKey;
    /// <summary>
    /// Set only after the server accepted a photo upload, a photo delete or a diary save, and never
    /// cleared while the page lives. NavigateBack reads it.
    /// </summary>
    private bool _hasChanges;

    private string _subTitle;
    private ImageSource _image;
    private string _diaryEntry;
    private bool _hasError;

    public string SubTitle
    {
        get => _subTitle;
        set => SetProperty(ref _subTitle, value);
    }

    public ImageSource Image
    {
        get => _image;
        set
        {
            if (SetProperty(ref _image, value))
                RaisePropertyChanged(nameof(HasImage));
        }
    }

    /// <summary>
    /// ShowOptionsAsync reads this to decide whether to offer deleting the photo.
    /// </summary>
    public bool HasImage => Image != null;

    public string DiaryEntry
    {
        get => _diaryEntry;
        set
        {
            if (SetProperty(ref _diaryEntry, value))
                RaisePropertyChanged(nameof(HasDiaryEntry));
        }
    }

    public bool HasDiaryEntry => !string.IsNullOrEmpty(DiaryEntry);

    /// <summary>
    /// Only a pregnancy week has a diary entry; a baby's day has its photo alone.
    /// </summary>
    public bool ShowDiary => _timelineType == TimelineType.PregPlanner;

    /// <summary>
    /// False only when HasError is set, which happens when a required navigation parameter is
    /// missing.
    /// </summary>
    public bool IsContentVisible => !HasError;

    public bool HasError
    {
        get => _hasError;
        set
        {
            if (SetProperty(ref _hasError, value))
                RaisePropertyChanged(nameof(IsContentVisible));
        }
    }

    public DelegateCommand BackCommand { get; }

    public DelegateCommand ShowOptionsCommand { get; }

    public DelegateCommand EditDiaryEntryCommand { get; }

    public DiaryPageViewModel(IBaseServiceContainer baseServiceContainer,
                              ILogService logService,
                              IAuthService authService,
                              IPregnancyPlannerService pregnancyPlannerService,
                              ITimelineService timelineService,
                              ICameraService cameraService,
                              IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
        _pregnancyPlannerService = pregnancyPlannerService;
        _timelineService = timelineService;
        _cameraService = cameraService;

        BackCommand = new DelegateCommand(async () => await InvokeAsync(NavigateBack)).ObservesCanExecute(() => CanExecute);
        ShowOptionsCommand = new DelegateCommand(async () => await InvokeAsync(ShowOptionsAsync)).ObservesCanExecute(() => CanExecute);
        EditDiaryEntryCommand = new DelegateCommand(async () => await InvokeAsync(EditDiaryEntryAsync)).ObservesCanExecute(() => CanExecute);
    }

    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        // The titles are applied before the parameter check, so the header still shows on the
        // error path.
        Title = parameters.ContainsKey("viewTitle") ? (string)parameters["viewTitle"] : null;
        SubTitle = parameters.ContainsKey("viewSubTitle") ? (string)parameters["viewSubTitle"] : null;

        // Without either key nothing is loaded and Busy is never set; the page shows only its
        // error state.
        if (!parameters.ContainsKey("selectedEntityId") || !parameters.ContainsKey("carePlanEntryNumber"))
        {
            HasError = true;
            return;
        }

        _pregnancyEntityId = (Guid)parameters["selectedEntityId"];
        _entryNumberKey = (int)parameters["carePlanEntryNumber"];
        // A missing timeline type means a pregnancy week. For a Baby timeline the next line also
        // needs "selectedBabyEntityId" in the parameters.
        _timelineType = parameters.ContainsKey("timelineType") ? (TimelineType)parameters["timelineType"] : TimelineType.PregPlanner;
        // A baby's photos are kept under the baby, a pregnancy's under the pregnancy.
        _linkedEntityId = _timelineType == TimelineType.Baby ? (Guid)parameters["selectedBabyEntityId"] : _pregnancyEntityId;
        // ShowDiary is computed from a field that has no notifying setter, so the page is told
        // here that it changed.
        RaisePropertyChanged(nameof(ShowDiary));

        Busy = true;
        var token = GetCurrentCancellationToken();
        // A baby timeline skips the diary request entirely, leaving DiaryEntry null.
        if (ShowDiary)
            DiaryEntry = (await _pregnancyPlannerService.GetDiaryEntryModelAsync(_pregnancyEntityId, _entryNumberKey, token))?.DiaryEntry;
        // No saved date is known here, so the photo is fetched again when online.
        var image = await _timelineService.DownloadTimelineImageAsync(_pregnancyEntityId, _linkedEntityId, _entryNumberKey, _timelineType, null, true, token);
        // A null result, or one without data, clears the image instead of keeping an old one.
        ShowImage(image?.ImageData);
        Busy = false;
    }

    /// <summary>
    /// The factory wraps the same byte array in a new MemoryStream each time it is called, so each
    /// read of the image source starts at the beginning of the bytes.
    /// </summary>
    private void ShowImage(byte[] data) => Image = data == null ? null : ImageSource.FromStream(() => new MemoryStream(data));

    /// <summary>
    /// Take, choose or (when there is one) delete the photo; every choice changes the server's copy.
    /// </summary>
    internal async Task ShowOptionsAsync()
    {
        // The check comes before the picker, so no choice is offered that could not reach the
        // server. Busy is left untouched on this path.
        if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            await PopupService.ShowInformationPopup(AppResources.GeneralOfflineWarning);
            return;
        }

        // Without a photo the picker offers two choices; with one it offers three.
        var options = new List<object> { AppResources.TakePhoto, AppResources.ChoosePhoto };
        if (HasImage)
            options.Add(AppResources.DeletePhoto);
        // A dismissed picker leaves the choice null, which matches no branch below. Only Busy
        // toggles.
        var choice = (await PopupService.ShowPickerPopup(options, title: AppResources.AddPhoto, mode: PickerMode.SingleSelect))?.FirstOrDefault() as string;

        // Busy covers the camera, the crop and the upload together.
        Busy = true;
        if (choice == AppResources.DeletePhoto)
            await DeletePhotoAsync();
        else if (choice == AppResources.TakePhoto || choice == AppResources.ChoosePhoto)
            await AddPhotoAsync(choice == AppResources.TakePhoto);
        Busy = false;
    }

    /// <summary>
    /// The photo from the camera or the phone's pictures, cropped, becomes the entry's photo. A
    /// cancelled photo or crop changes nothing.
    /// </summary>
    internal async Task AddPhotoAsync(bool takePhoto)
    {
        var photo = takePhoto ? await _cameraService.TakePhotoAsync() : await _cameraService.PickPhotoAsync();
        // A cancelled camera or picker returns quietly. Any other failure shows a popup: the
        // permission message for NoPermissionsGranted, otherwise the general photo error.
        if (photo.Status == GetPhotoStatus.NoPhotoTaken)
            return;
        if (photo.Status != GetPhotoStatus.Success)
        {
            await PopupService.ShowInformationPopup(photo.Status == GetPhotoStatus.NoPermissionsGranted ? AppResources.PhotoPermissionMissing : AppResources.PhotoChangeError);
            return;
        }

        // The cropper returns a file path, or null when the crop is cancelled.
        var croppedPath = await PopupService.GetCroppedImage(new MemoryStream(photo.Data), AppResources.AddPhoto);
        if (croppedPath == null)
            return;

        var data = await File.ReadAllBytesAsync(croppedPath);
        // The cropped file's bytes are sent and, only on success, shown. The displayed photo is
        // therefore what the server accepted, and a failed upload keeps the previous image.
        if (!await _timelineService.UpdateImageAsync(_pregnancyEntityId, _linkedEntityId, _entryNumberKey, data, _timelineType, GetCurrentCancellationToken()))
        {
            await PopupService.ShowInformationPopup(AppResources.PhotoChangeError);
            return;
        }

        ShowImage(data);
        _hasChanges = true;
    }

    internal async Task DeletePhotoAsync()
    {
        // The image is cleared only after the server confirms the delete.
        if (!await _timelineService.DeleteImageAsync(_pregnancyEntityId, _linkedEntityId, _entryNumberKey, _timelineType, GetCurrentCancellationToken()))
        {
            await PopupService.ShowInformationPopup(AppResources.PhotoChangeError);
            return;
        }

        Image = null;
        _hasChanges = true;
    }

    /// <summary>
    /// The text editor's changes are kept only when the user confirms them.
    /// </summary>
    internal async Task EditDiaryEntryAsync()
    {
        var text = await PopupService.ShowTextEditorPopup(AppResources.DiaryEntry, DiaryEntry, userMustConfirmChanges: true);
        // Null means the editor was cancelled. Unchanged text sends no save request.
        if (text == null || text == DiaryEntry)
            return;

        Busy = true;
        // The saved record is stamped with the current UTC time.
        var saved = await _pregnancyPlannerService.UpsertDiaryEntryAsync(new DiaryEntryModel(_pregnancyEntityId, _entryNumberKey, text, DateTime.UtcNow), GetCurrentCancellationToken());
        if (saved)
        {
            // The text is taken only after a successful save, so a failed save leaves the old
            // entry showing.
            DiaryEntry = text;
            _hasChanges = true;
        }
        else
        {
            await PopupService.ShowInformationPopup(AppResources.DiarySaveError);
        }
        Busy = false;
    }

    internal async Task NavigateBack()
    {
        Busy = true;

        var navParams = new NavigationParameters { { "useModalNavigation", true } };
        // The receiving page checks only for the key, not its value. CarePlanPageViewModel, for
        // one, reloads on a Back navigation that carries it.
        if (_hasChanges)
            navParams.Add("pageRefresh", string.Empty);
        await Navigation.GoBackAsync(navParams);

        Busy = false;
    }
}
