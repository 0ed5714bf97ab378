/*
 * Plays and shares a baby diary video identified by navigation parameters. OnNavigatedToNewAsync
 * reads an entity id, a video id and a timestamp; if any of them is missing it sets HasError,
 * which also disables sharing through CanDownloadFile. Otherwise it can first download and share
 * the file when a share parameter is present, and then LoadData fetches the streaming locator and
 * token that the player binds to. DownloadAndShareVideo shows a progress popup, lets
 * DownloadVideoFileAsync save the video under a timestamped name, and passes the local path to the
 * platform share sheet on the main thread.
 */
using Prism.Common;
using Prism.Navigation;
using BadgerNotes.Models.Navigation;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using Prism.Events;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Services;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.Resources.Strings;
using Priderel.PatientPortal.ServiceModels.Video;
using Priderel.PatientPortal.ServiceModels.Log;
using Priderel.Shared.Mobile.Framework.Logging;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using System.Threading;
using Priderel.PatientPortal.ServiceModels.Log.Events;
using Microsoft.Maui.Storage;
using System.IO;
using BadgerNotes.Helpers;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Networking;

namespace BadgerNotes.ViewModels
{
    public class VideoPlayerPageViewModel : AppBaseViewModel
    {
        private readonly IVideoService _videoService;
        /// <summary>
        /// These three are set together from navigation parameters. They are used both to request
        /// the stream and to build the download file name.
        /// </summary>
        private Guid _entityId;
        private Guid _videoId;
        private DateTime _dateTime;
        private bool _hasError;
        private string _videoStreamUrl;
        private string _token;

        public bool HasError
        {
            get => _hasError;
            set
            {
                // CanDownloadFile is computed from HasError and has no setter of its own, so its
                // change is raised here, only when HasError actually changes. ShareCommand
                // observes it.
                if (SetProperty(ref _hasError, value))
                {
                    RaisePropertyChanged(nameof(CanDownloadFile));
                }
            }
        }

        public string VideoStreamUrl
        {
            get => _videoStreamUrl;
            set => SetProperty(ref _videoStreamUrl, value);
        }

        public string Token
        {
            get => _token;
            set => SetProperty(ref _token, value);
        }

        public bool CanDownloadFile => !HasError;
        public DelegateCommand ShareCommand { get; set; }

        public DelegateCommand CancelCommand { get; set; }

        public VideoPlayerPageViewModel(IBaseServiceContainer baseServiceContainer,
                                        ILogService logService,
                                        IAuthService authService,
                                        IVideoService videoService, 
                                        IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
        {
            _videoService = videoService;

            // Share is allowed only while there is no error and the base CanExecute is true.
            ShareCommand = new DelegateCommand(async () => await DownloadAndShareVideo().ConfigureAwait(false), () => CanDownloadFile && CanExecute)
                .ObservesProperty(()=>CanExecute).ObservesProperty(()=>CanDownloadFile);

            CancelCommand = new DelegateCommand(async () =>
                await InvokeAsync(async ()=> await NavigateBack()))
                .ObservesCanExecute(() => CanExecute);
        }

        public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
        {
            // All three keys must be present. Their values are cast directly, so they must hold a
            // Guid, a Guid and a DateTime, or the cast throws.
            if (parameters.ContainsKey(NavigationParams.SelectedBabyDiaryEntityId) && 
                parameters.ContainsKey(NavigationParams.SelectedBabyDiaryVideoId) &&
                parameters.ContainsKey(NavigationParams.SelectedBabyDiaryVideoTimestamp))
            {
                _entityId = (Guid)parameters[NavigationParams.SelectedBabyDiaryEntityId];
                _videoId = (Guid)parameters[NavigationParams.SelectedBabyDiaryVideoId];
                _dateTime = (DateTime)parameters[NavigationParams.SelectedBabyDiaryVideoTimestamp];

                // Only the presence of the share key is checked, not its value. Sharing is awaited
                // before LoadData starts.
                if (parameters.ContainsKey(NavigationParams.ShareVideo))
                {
                    await InvokeAsync(async () => await DownloadAndShareVideo().ConfigureAwait(false));
                }

                await InvokeAsync(async () => await LoadData().ConfigureAwait(false));
            }
            else
            {
                HasError = true;
            }
            
            await base.OnNavigatedToNewAsync(parameters);
        }

        internal async Task LoadData()
        {
            // Offline, the user sees a popup and the method returns without setting HasError, so
            // the page shows no stream but sharing stays enabled.
            if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
            {
                DeviceService.BeginInvokeOnMainThread(async () => await PopupService.ShowInformationPopup(AppResources.VideoPlayerOnlineOnly));
                return;
            }

            Busy = true;

            var token = GetCurrentCancellationToken();

            var data = await _videoService.GetVideoDataAsync(_entityId, _videoId, token).ConfigureAwait(false);
            Busy = false;

            if (data == null)
            {
                // A null result counts as an error only if the token was not cancelled, so a
                // cancelled request does not mark the page as failed.
                if (!token.IsCancellationRequested)
                {
                    HasError = true;
                }
                return;
            }

            VideoStreamUrl = data.StreamingLocator;
            Token = data.Token;
        }

        internal async Task DownloadAndShareVideo()
        {
            if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
            {
                await PopupService.ShowInformationPopup(AppResources.VideoPlayerOnlineOnly);
                return;
            }

            // The progress popup is opened before the try. The empty-path, success and exception
            // branches each dismiss it.
            await PopupService.ShowLongRunningProgress(AppResources.VideoDownloadingMessage);

            try
            {
                var token = GetCurrentCancellationToken();
                
                var localFilePath = await DownloadVideoFileAsync(token).ConfigureAwait(false);

                // DownloadVideoFileAsync returns an empty string both when cancelled and when it
                // fails. Cancellation is checked first, so only a real failure shows the error
                // popup.
                if (token.IsCancellationRequested)
                {
                    return;
                }

                if (string.IsNullOrEmpty(localFilePath))
                {
                    await PopupService.DismissLongRunningProgress();
                    await PopupService.ShowInformationPopup(AppResources.VideoFailedToDownloadError);
                    return;
                }

                // Sharing runs on the main thread. On an iOS tablet the share sheet gets a 300,300
                // anchor rectangle; on every other device it gets an empty rectangle.
                DeviceService.BeginInvokeOnMainThread(async () =>
                {
                    await PopupService.DismissLongRunningProgress();
                    await Share.RequestAsync(new ShareFileRequest
                    {
                        Title = AppResources.VideoPlayerPageTitle,
                        File = new ShareFile(localFilePath),
                        PresentationSourceBounds = DeviceInfo.Platform == DevicePlatform.iOS &&
                                                        DeviceInfo.Idiom == DeviceIdiom.Tablet
                            ? new Rect(300, 300, 0, 0) : new Rect(0, 0, 0, 0)
                    });
                });
            }
            catch (Exception ex)
            {
                // Errors thrown by this method's own awaited steps end up here. The progress popup
                // is dismissed, the user is told, and the exception is logged.
                await PopupService.DismissLongRunningProgress();
                await PopupService.ShowInformationPopup(AppResources.VideoFailedToDownloadError);
                await LogService.LogExceptionAsync(
                        $"{CompilerHelpers.GetCurrentMethod()}: video share error. There was a problem sharing the downloaded file.",
                        ex).ConfigureAwait(false);
            }

        }

        /// <summary>
        /// Used when we want to share the video directly, it will download the file first and then provide a path.
        /// </summary>
        internal async Task<string> DownloadVideoFileAsync(CancellationToken token)
        {
            try
            {
                // The video id forms the first path segment. For a 14:05 timestamp, the name
                // continues BabyDiaryVideo-1405- and then adds the two-digit day, the abbreviated
                // month and the four-digit year. The month abbreviation follows the current
                // culture.
                var downloadFileName = $"{_videoId}/BabyDiaryVideo-{_dateTime:HHmm-dd-MMM-yyyy}.mp4";
                return await _videoService.DownloadVideoAsync(_entityId, _videoId, downloadFileName, token).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
                // user cancelled.. return silently.
            }
            catch (Exception ex)
            {
                await LogService.LogExceptionAsync(
                    $"{CompilerHelpers.GetCurrentMethod()}: video download error. There was a problem retrieving the video file from the diary service.",
                    ex);
            }

            // The caller treats an empty path as "no file". Both the cancelled case and the logged
            // failure reach this line.
            return string.Empty;
        }

        #region Navigation

        internal async Task NavigateBack()
        {
            // Busy brackets the modal back navigation that Cancel triggers.
            Busy = true;
            var navigationParams = new NavigationParameters
            {
                {KnownNavigationParameters.UseModalNavigation, true}
            };
            await Navigation.GoBackAsync(navigationParams);
            Busy = false;
        }

        #endregion
    }
}
