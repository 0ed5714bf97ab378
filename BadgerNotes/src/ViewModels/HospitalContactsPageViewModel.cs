/*
 * Backs a page that shows hospital contacts, a named midwife and an optional profile picture for a
 * care record. Navigation to the page passes a care record type. OnNavigatedToNewAsync resets the
 * busy and error flags, then LoadDataAsync fetches contacts for the current user's selected entity
 * and, when a picture id exists, resolves an image path. Its finally block always clears Busy and
 * derives the display flags from whatever loaded. ShowMidwife and ShowHospitalContacts are
 * computed, so they are raised by hand after their inputs change.
 */
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Helpers;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.PatientPortal.ServiceModels.Diary;
using Priderel.PatientPortal.ServiceModels.HospitalContacts;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Microsoft.Maui.Controls;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace BadgerNotes.ViewModels
{
    public class HospitalContactsPageViewModel : AppBaseViewModel
    {
        private readonly IHospitalContactsService _hospitalContactsService;
        private readonly IImageService _imageService;
        private readonly IFileHelper _fileHelper;
        private HospitalContacts _hospitalContacts;
        private CareRecordType _recordType;
        private bool _hasMidwife;
        private bool _hasMidwifeNumber;
        private bool _hasError;
        private ImageSource _imagePath;
        private bool _hasProfilePicture;

        public DelegateCommand BackCommand { get; }
        /// <summary>
        /// Hides the midwife section for baby diaries as well as while loading or after an error.
        /// It has no backing field, so any change to its inputs needs a matching
        /// RaisePropertyChanged.
        /// </summary>
        public bool ShowMidwife => !HasError && !Busy && RecordType != CareRecordType.BabyDiary;
        public bool ShowHospitalContacts => !HasError && !Busy;


        public HospitalContacts HospitalContacts
        {
            get => _hospitalContacts;
            set => SetProperty(ref _hospitalContacts, value);
        }

        public CareRecordType RecordType
        {
            get => _recordType;
            set => SetProperty(ref _recordType, value);
        }
        public bool HasMidwife
        {
            get => _hasMidwife;
            set => SetProperty(ref _hasMidwife, value);
        }
        public bool HasMidwifeNumber
        {
            get => _hasMidwifeNumber;
            set => SetProperty(ref _hasMidwifeNumber, value);
        }

        public bool HasError
        {
            get => _hasError;
            set => SetProperty(ref _hasError, value);
        }

        public ImageSource ImagePath
        {
            get => _imagePath;
            set => SetProperty(ref _imagePath, value);
        }

        public bool HasProfilePicture
        {
            get => _hasProfilePicture;
            set => SetProperty(ref _hasProfilePicture, value);
        }
        public DelegateCommand<string> MakeCallCommand { get; }

        public HospitalContactsPageViewModel(
        IBaseServiceContainer baseServiceContainer, ILogService logService, IAuthService authService,
        IHospitalContactsService hospitalContactsService, IAnalyticsLogger analyticsLogger, IImageService imageService, IFileHelper fileHelper)
        : base(baseServiceContainer, logService, authService, analyticsLogger)
        {
            _hospitalContactsService = hospitalContactsService;
            _imageService = imageService;
            _fileHelper = fileHelper;
            // Busy starts true so both sections stay hidden until the first load finishes.
            Busy = true;

            HasError = false;
            // The back command is enabled or disabled by CanExecute through ObservesCanExecute.
            BackCommand = new DelegateCommand(async () => await NavigateBack()).ObservesCanExecute(() => CanExecute);
            MakeCallCommand = new DelegateCommand<string>(async (phone) => await MakeCall(phone));
        }


        public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
        {
            Busy = true;
            HasError = false;
            // The computed visibility properties do not notify on their own, so they are raised
            // here after the flags are reset.
            RaisePropertyChanged(nameof(ShowHospitalContacts));
            RaisePropertyChanged(nameof(ShowMidwife));
            // The cast needs a CareRecordType value stored under this key.
            RecordType = (CareRecordType)parameters["careRecordType"];
            // RecordType must be set before this call, because LoadDataAsync reads it to choose
            // between baby and mother contacts.
            await InvokeAsync(async () => await LoadDataAsync().ConfigureAwait(false));
            await base.OnNavigatedToNewAsync(parameters);
        }

        internal async Task LoadDataAsync()
        {
            try
            {
                var isBaby = RecordType == CareRecordType.BabyDiary;
                var user = await AuthService.GetCurrentUserCredentials().ConfigureAwait(false);
                HospitalContacts = await _hospitalContactsService.GetHospitalContactsAsync(user.SelectedEntityId, isBaby, GetCurrentCancellationToken()).ConfigureAwait(false);

                if (HospitalContacts?.ProfilePictureId is not null)
                {
                    var profileId = HospitalContacts.ProfilePictureId.Value;
                    // Builds the request path from the entity id, picture id and image type. The
                    // last argument tells the image service whether internet access is currently
                    // available.
                    string path = await _imageService.GetImagePathAsync(
                        profileId, NoteImageType.MobileLargeProfile, "HospitalContacts", $"HospitalContacts/GetProfileImage/{user.SelectedEntityId}/{profileId}/{NoteImageType.MobileLargeProfile}", GetCurrentCancellationToken(), ConnectivityService.NetworkAccess == Microsoft.Maui.Networking.NetworkAccess.Internet).ConfigureAwait(false);
                    // A blank path leaves ImagePath as it was, and HasProfilePicture is derived
                    // from that value.
                    if (!string.IsNullOrWhiteSpace(path))
                        ImagePath = _fileHelper.GetFullPath(path);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed. The finally block then reports the
                // failure through HasError if no contacts were assigned.
                await LogService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(), ex, false);
            }
            finally
            {
                Busy = false;
                // For example, a null result, or a throw on the first load before any assignment,
                // sets HasError to true. This hides both sections.
                HasError = HospitalContacts == null;
                HasMidwife = !string.IsNullOrWhiteSpace(HospitalContacts?.NamedMidwife);
                HasProfilePicture = ImagePath != null;
                HasMidwifeNumber = !string.IsNullOrWhiteSpace(HospitalContacts?.MidwifeNumber);
                RaisePropertyChanged(nameof(ShowHospitalContacts));
                RaisePropertyChanged(nameof(ShowMidwife));
            }
        }

        internal async Task NavigateBack()
        {
            // Busy stays true while the modal back navigation runs.
            Busy = true;
            var navParams = new NavigationParameters
        {
            { "useModalNavigation", true },
            { "animated", true }
        };
            await Navigation.GoBackAsync(navParams);
            Busy = false;
        }

        private async Task MakeCall(string number)
        {
            // Hands the number to the platform dialer through the tel: URI scheme. The number is
            // inserted as given.
            await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync($"tel:{number}");
        }
    }
}
