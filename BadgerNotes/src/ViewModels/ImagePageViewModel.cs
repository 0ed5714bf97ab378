/*
 * Backs a full-screen media viewer for one diary entry. Navigation supplies the entry id, the
 * chosen image id and the thumbnail list, and the full-size image path is then fetched from the
 * diary service. Thumbnail taps and left or right swipes move one shared selection (image id, list
 * index and alt text) and reload through the same loader. That loader reads its ids from these
 * fields, so the selection must be set before each reload. Share and the player action send video
 * items to the video player page; images are shared through the platform share sheet using the
 * last loaded path.
 */
using BadgerNotes.Enums;
using BadgerNotes.Helpers;
using BadgerNotes.Models.Timeline;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.PatientPortal.ServiceModels.Diary;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Microsoft.Maui.Graphics;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BadgerNotes.ViewModels
{
    public class ImagePageViewModel : AppBaseViewModel
    {
        private readonly IBabyDiaryService _babyDiaryService;

        /// <summary>
        /// Entry and image ids read by LoadDataAsync on every load; _selectedImageIndex is the
        /// selection's position in BabyDiaryImageThumbnails and is what swipes step from.
        /// </summary>
        private Guid _entityId;
        private Guid _selectedImageId;
        private int _selectedImageIndex;

        private List<BabyDiaryMedia> _babyDiaryImageThumbnails;
        private BabyDiaryMedia _selectedThumbnail;

        private bool _hasError;
        private string _imagePath;
        private string _altText;

        /// <summary>
        /// True only with two or more items, so a single image gives false; a null list also gives
        /// false, since comparing a lifted null count with 1 is false.
        /// </summary>
        public bool HasImages => BabyDiaryImageThumbnails?.Count > 1;
        /// <summary>
        /// Appends with no separator, so an alt text of "Cake " yields "Cake thumbnail, double tap
        /// to activate."; a null AltText leaves only the suffix.
        /// </summary>
        public string AltTextThumbnail => AltText + "thumbnail, double tap to activate.";

        public List<BabyDiaryMedia> BabyDiaryImageThumbnails
        {
            get => _babyDiaryImageThumbnails;
            set
            {
                // HasImages is derived from this list, so its change is announced whenever a
                // different list is assigned.
                if (SetProperty(ref _babyDiaryImageThumbnails, value))
                {
                    RaisePropertyChanged(nameof(HasImages));
                }
            }
        }

        public BabyDiaryMedia SelectedThumbnail
        {
            get => _selectedThumbnail;
            set => SetProperty(ref _selectedThumbnail, value);
        }

        public bool HasError
        {
            get => _hasError;
            set => SetProperty(ref _hasError, value);
        }

        public string ImagePath
        {
            get => _imagePath;
            set => SetProperty(ref _imagePath, value);
        }

        public string AltText
        {
            get => _altText;
            set
            {
                // AltTextThumbnail is derived from AltText, so it is re-announced on every actual
                // change.
                if (SetProperty(ref _altText, value))
                {
                    RaisePropertyChanged(nameof(AltTextThumbnail));
                }
            }
        }

        public DelegateCommand<string> OnSwipeCommand { get; }
        public DelegateCommand<BabyDiaryMedia> SelectThumbnailCommand { get; }
        public DelegateCommand ShareCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand OpenVideoPlayerCommand { get; set; }

        public ImagePageViewModel(IBaseServiceContainer baseServiceContainer,
                                  IAuthService authService,
                                  ILogService logService,
                                  IBabyDiaryService babyDiaryService,
                                  IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
        {
            _babyDiaryService = babyDiaryService;

            // Share observes CanExecute as a property and awaits ShareImageAsync directly, whereas
            // the other commands run their work through InvokeAsync.
            ShareCommand = new DelegateCommand(async () => await ShareImageAsync().ConfigureAwait(false), () => CanExecute).ObservesProperty(() => CanExecute);
            OnSwipeCommand = new DelegateCommand<string>(async item => await InvokeAsync(async () => await SwipeAsync(item))).ObservesCanExecute(() => CanExecute);
            OpenVideoPlayerCommand = new DelegateCommand(async () => await InvokeAsync(async () => await GoToVideoPlayerPageAsync())).ObservesCanExecute(() => CanExecute);
            SelectThumbnailCommand = new DelegateCommand<BabyDiaryMedia>(async item => await InvokeAsync(async () => await SelectThumbnailAsync(item))).ObservesCanExecute(() => CanExecute);
            CancelCommand = new DelegateCommand(async () => await InvokeAsync(async () => await NavigateBackAsync())).ObservesCanExecute(() => CanExecute);
        }

        public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
        {
            // All three keys must be present; if any is missing, nothing is loaded and the error
            // state is shown.
            if (parameters.ContainsKey("selectedBabyDiaryEntityId") &&
                parameters.ContainsKey("selectedBabyDiaryImageId") &&
                parameters.ContainsKey("babyDiaryImages"))
            {
                _entityId = (Guid)parameters["selectedBabyDiaryEntityId"];
                _selectedImageId = (Guid)parameters["selectedBabyDiaryImageId"];
                BabyDiaryImageThumbnails = (List<BabyDiaryMedia>)parameters["babyDiaryImages"];
                // Alt text comes from the first thumbnail whose ImageId matches the selected id,
                // or null if none matches.
                AltText = BabyDiaryImageThumbnails.Where(x => x.ImageId == _selectedImageId).FirstOrDefault()?.AltText;

                // The image loads before SelectedThumbnail and the index are set, so those reflect
                // the selection only after the fetch returns.
                await InvokeAsync(async () => await LoadDataAsync().ConfigureAwait(false));
                SelectedThumbnail = BabyDiaryImageThumbnails.Where(x => x.ImageId == _selectedImageId).FirstOrDefault();
                // FindIndex gives -1 when no thumbnail has the selected id.
                _selectedImageIndex = BabyDiaryImageThumbnails.FindIndex(x => x.ImageId == _selectedImageId);
            }
            else
            {
                HasError = true;
            }

            // Cleared here because LoadDataAsync sets Busy and never clears it; the error branch
            // also reaches this line.
            Busy = false;
        }

        internal async Task LoadDataAsync()
        {
            // Busy stays set after this method returns; each caller clears it once the load is
            // done.
            Busy = true;

            // Asks for the full-size variant of the current entity and image ids, tied to the base
            // view model's current cancellation token.
            var imagePath = await _babyDiaryService.GetBabyDiaryImage(_entityId, _selectedImageId, NoteImageType.FullSize, GetCurrentCancellationToken()).ConfigureAwait(false);

            // A null path counts as an error only when the token was not cancelled; after a
            // cancelled fetch that returns null, HasError is cleared and ImagePath becomes null.
            if (imagePath == null && !GetCurrentCancellationToken().IsCancellationRequested)
            {
                HasError = true;
                return;
            }

            HasError = false;
            ImagePath = imagePath;
        }

        internal async Task SelectThumbnailAsync(BabyDiaryMedia selectedThumbnail)
        {
            // Selection state is updated before loading because LoadDataAsync reads
            // _selectedImageId.
            _selectedImageId = selectedThumbnail.ImageId;
            _selectedImageIndex = BabyDiaryImageThumbnails.FindIndex(x => x.ImageId == _selectedImageId);
            AltText = selectedThumbnail.AltText;

            SelectedThumbnail = selectedThumbnail;
            await InvokeAsync(async () => await LoadDataAsync().ConfigureAwait(false));

            Busy = false;
        }

        internal async Task SwipeAsync(string direction)
        {
            if (direction == "Left")
            {
                // Left advances and wraps from the last index to 0; with 3 items, index 2 becomes
                // 0 and index 0 becomes 1.
                _selectedImageIndex = _selectedImageIndex == BabyDiaryImageThumbnails.Count - 1 ? 0 : _selectedImageIndex + 1;
                _selectedImageId = BabyDiaryImageThumbnails[_selectedImageIndex].ImageId;
                AltText = BabyDiaryImageThumbnails[_selectedImageIndex].AltText;
            }
            else
            {
                // Any direction other than "Left" steps back and wraps from 0 to the last index;
                // with 3 items, index 0 becomes 2.
                _selectedImageIndex = _selectedImageIndex == 0 ? BabyDiaryImageThumbnails.Count - 1 : _selectedImageIndex - 1;
                _selectedImageId = BabyDiaryImageThumbnails[_selectedImageIndex].ImageId;
                AltText = BabyDiaryImageThumbnails[_selectedImageIndex].AltText;
            }

            SelectedThumbnail = BabyDiaryImageThumbnails[_selectedImageIndex];
            await InvokeAsync(async () => await LoadDataAsync().ConfigureAwait(false));

            // Cleared after the reload, since LoadDataAsync leaves Busy set.
            Busy = false;
        }

        internal async Task ShareImageAsync()
        {
            try
            {
                // A video is not sent to the share sheet; it opens the video player page modally,
                // passing the entry id, video id, timestamp and a shareVideo flag.
                if (_selectedThumbnail.Type == BabyDiaryMediaType.Video)
                {
                    NavigationParameters navigationParameters = new NavigationParameters();
                    navigationParameters.Add("useModalNavigation", true);
                    navigationParameters.Add("selectedBabyDiaryEntityId", _entityId);
                    navigationParameters.Add("selectedBabyDiaryVideoId", _selectedThumbnail.VideoId);
                    navigationParameters.Add("selectedBabyDiaryVideoTimestamp", _selectedThumbnail.VideoTimeStamp);
                    navigationParameters.Add("shareVideo", true);
                    await Navigation.NavigateAsync("VideoPlayerPage", navigationParameters);
                    return;
                }

                // Images share the file at ImagePath, so nothing is shared while it is null or
                // empty, as after a cancelled load.
                if (!string.IsNullOrEmpty(ImagePath))
                {
                    // Share.RequestAsync is marshalled to the main thread, because the earlier
                    // ConfigureAwait(false) may resume on a worker thread, and awaited there, so a
                    // failed share reaches the catch below.
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        // PresentationSourceBounds gives the share sheet a zero-size anchor
                        // rectangle at (0, 20).
                        await Microsoft.Maui.ApplicationModel.DataTransfer.Share.RequestAsync((new Microsoft.Maui.ApplicationModel.DataTransfer.ShareFileRequest()
                        {
                            Title = AppResources.BabyDiaryImageTitle,
                            File = new Microsoft.Maui.ApplicationModel.DataTransfer.ShareFile(ImagePath),
                            PresentationSourceBounds = new Rect(0, 20, 0, 0)
                        }));
                    });
                }
            }
            catch (Exception ex)
            {
                // Any failure, including on the video navigation branch, shows an information
                // popup and then logs the exception with the selected image id.
                await PopupService.ShowInformationPopup(AppResources.ImageSharingError);
                await LogService.LogExceptionAsync($"{CompilerHelpers.GetCurrentMethod(nameof(ShareImageAsync))}: there was a problem sharing image: {_selectedImageId}", ex).ConfigureAwait(false);
            }
        }

        internal async Task GoToVideoPlayerPageAsync()
        {
            // Only video items navigate; for an image this returns at once and leaves Busy
            // unchanged.
            if (_selectedThumbnail.Type != BabyDiaryMediaType.Video)
            {
                return;
            }

            Busy = true;

            // Same modal parameters as the video branch of ShareImageAsync, but without the
            // shareVideo flag.
            NavigationParameters navigationParameters = new NavigationParameters();
            navigationParameters.Add("useModalNavigation", true);
            navigationParameters.Add("selectedBabyDiaryEntityId", _entityId);
            navigationParameters.Add("selectedBabyDiaryVideoId", _selectedThumbnail.VideoId);
            navigationParameters.Add("selectedBabyDiaryVideoTimestamp", _selectedThumbnail.VideoTimeStamp);
            await Navigation.NavigateAsync("VideoPlayerPage", navigationParameters);

            Busy = false;
        }

        internal async Task NavigateBackAsync()
        {
            // Busy is held for the whole back navigation and cleared once it completes.
            Busy = true;

            await Navigation.GoBackAsync();

            Busy = false;
        }
    }
}
