/*
 * Loads the support team for the user's selected entity and turns it into list groups for the care
 * team page. LoadData fetches the team through the support team service and builds one item per
 * clinical user with BuildClinicalUserSection. It collects the groups in UserSupportTeamGroups,
 * then copies each group into Consultant, Midwife or CareTeam by its header, which drives the Has
 * flags the page binds to. A first visit loads once, and returning with a different
 * selectedEntityId clears every section and loads again. _entityId is shared by the load, the
 * image URLs and that back-navigation check.
 */
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Helpers;
using BadgerNotes.Models.MessageTypes;
using BadgerNotes.Models.Navigation;
using BadgerNotes.Models.Shared;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.PatientPortal.ServiceModels.ClinicalUserInformation;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Microsoft.Maui.Controls;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace BadgerNotes.ViewModels
{
    public class CareTeamPageViewModel : AppBaseViewModel
    {
        #region Private Properties

        /// <summary>
        /// Written to the Type of every item built by BuildClinicalUserSection.
        /// </summary>
        const string _userSupportTeamCellKey = "UserSupportTeamMember";

        private readonly IImageService _imageService;
        private readonly ISupportTeamService _supportTeamService;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Entity the current data belongs to. It is set from the user's credentials in LoadData
        /// and compared with selectedEntityId on back navigation to decide whether a reload is
        /// needed.
        /// </summary>
        private Guid _entityId;

        /// <summary>
        /// Connectivity captured at the start of LoadData. When no team comes back, it chooses
        /// between the offline popup and hiding the care team option.
        /// </summary>
        private bool _isOnline;

        #endregion

        #region Public Properties

        /// <summary>
        /// Each flag is raised from the matching setter only when SetProperty reports a change, so
        /// bindings update when a section appears or is cleared.
        /// </summary>
        public bool HasMidwife { get => Midwife != null; }
        public bool HasConsultant { get => Consultant != null; }
        public bool HasCareTeam { get => CareTeam != null; }

        public DelegateCommand BackCommand { get; }

        private GenericListViewGroup _consultant;
        public GenericListViewGroup Consultant
        {
            get => _consultant;
            set
            {
                if (SetProperty(ref _consultant, value))
                    RaisePropertyChanged(nameof(HasConsultant));
            }
        }

        private GenericListViewGroup _midwife;
        public GenericListViewGroup Midwife
        {
            get => _midwife;
            set
            {
                if (SetProperty(ref _midwife, value))
                    RaisePropertyChanged(nameof(HasMidwife));
            }
        }

        private GenericListViewGroup _careTeam;
        public GenericListViewGroup CareTeam
        {
            get => _careTeam;
            set
            {
                if (SetProperty(ref _careTeam, value))
                    RaisePropertyChanged(nameof(HasCareTeam));
            }
        }

        /// <summary>
        /// Built fresh by each LoadData that gets a team, then only read to fill the three section
        /// properties. Setting it raises no change notification.
        /// </summary>
        public ObservableCollection<GenericListViewGroup> UserSupportTeamGroups { get; set; }

        private bool _leafletsDownloaded;
        /// <summary>
        /// The page shows the team's sections once a load has finished.
        /// </summary>
        public bool LeafletsDownloaded
        {
            get => _leafletsDownloaded;
            set => SetProperty(ref _leafletsDownloaded, value);
        }

        private string _errorText;
        public string ErrorText
        {
            get => _errorText;
            set
            {
                if (SetProperty(ref _errorText, value))
                    RaisePropertyChanged(nameof(HasErrorText));
            }
        }

        /// <summary>
        /// True for null, empty or whitespace text. It is raised by the ErrorText setter because it
        /// has no backing field of its own.
        /// </summary>
        public bool HasErrorText => !string.IsNullOrWhiteSpace(ErrorText);

        #endregion

        #region Constructor

        public CareTeamPageViewModel(IBaseServiceContainer baseServiceContainer,
                                           ILogService logService,
                                           IAuthService authService,
                                           IImageService imageService,
                                           ISupportTeamService supportTeamService,
                                           IEventAggregator eventAggregator,
                                           IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
        {
            _imageService = imageService;
            _supportTeamService = supportTeamService;
            _eventAggregator = eventAggregator;

            // ObservesCanExecute ties the command's availability to the base CanExecute property,
            // so availability is re-evaluated whenever that property notifies a change.
            BackCommand = new DelegateCommand(async () => { await NavigateBackAsync(); }).ObservesCanExecute(() => CanExecute);
        }

        #endregion

        #region Methods

        #region Overrides

        public override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            // Only a back navigation that carries a selectedEntityId different from the loaded one
            // triggers a reload, so returning with the same id keeps the current sections. The
            // cast expects the parameter to hold a Guid.
            if (parameters.GetNavigationMode() == NavigationMode.Back
                && parameters.ContainsKey("selectedEntityId")
                && (Guid)parameters["selectedEntityId"] != _entityId)
            {
                //A different child has been selected
                ReleaseCurrentCancellationToken();
                // The sections are cleared first because LoadData only assigns the groups it
                // finds. Without this, a section the new entity lacks would keep the previous
                // entity's data.
                UserSupportTeamGroups = null;

                Consultant = null;
                Midwife = null;
                CareTeam = null;

                Busy = true;
                await InvokeAsync(async () =>
                {
                    await LoadData().ConfigureAwait(false);
                });

                Busy = false;
            }

            await base.OnNavigatedToAsync(parameters);
        }

        public override void Destroy()
        {
            UserSupportTeamGroups = null;
            CareTeam = null;
            Midwife = null;
            Consultant = null;
            base.Destroy();
        }

        public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
        {
            await InvokeAsync(async () =>
            {
                await LoadData().ConfigureAwait(false);
            });

            await base.OnNavigatedToNewAsync(parameters);
        }

        #endregion

        #region Internal

        internal async Task LoadData()
        {
            Busy = true;
            // Hides the sections and any old error until this load finishes.
            LeafletsDownloaded = false;
            ErrorText = null;
            try
            {
                // Only full Internet access counts as online; constrained, local or unknown access
                // is treated as offline.
                _isOnline = ConnectivityService.NetworkAccess == Microsoft.Maui.Networking.NetworkAccess.Internet;

                var credentials = await AuthService.GetCurrentUserCredentials().ConfigureAwait(false);
                _entityId = credentials.SelectedEntityId;
                // Passes the online flag and the current cancellation token to the service. A null
                // result means there is no team to show and is handled below.
                var supportTeam = await _supportTeamService.GetSupportTeamAsync(_entityId, _isOnline, GetCurrentCancellationToken()).ConfigureAwait(false);
                if (supportTeam is null)
                {
                    // UI work is posted to the main thread because the awaits above use
                    // ConfigureAwait(false) and may resume elsewhere. Offline, the user gets a
                    // no-connection popup; online, a HideCareTeamOptionMsg with true is published
                    // instead.
                    DeviceService.BeginInvokeOnMainThread(async () =>
                    {
                        if (!_isOnline)
                        {
                            await PopupService.ShowInformationPopup(AppResources.NoInternetConnection);
                        }
                        else
                        {
                            _eventAggregator.GetEvent<HideCareTeamOptionMsg>().Publish(true);
                        }
                    });

                    Busy = false;

                    // Returning here skips the section mapping and leaves LeafletsDownloaded
                    // false, so the sections stay hidden.
                    return;
                }

                // Groups are added in a fixed order of consultant, midwife, then care team, each
                // only when present.
                UserSupportTeamGroups = new ObservableCollection<GenericListViewGroup>();

                //Consultant
                if (supportTeam.NamedConsultant is not null)
                {
                    var clinicalUserListItem = await BuildClinicalUserSection(supportTeam.NamedConsultant);
                    UserSupportTeamGroups.Add(new GenericListViewGroup(AppResources.MyConsultant, new List<GenericListViewItem> { clinicalUserListItem }));
                }

                //Midwife
                if (supportTeam.NamedMidwife is not null)
                {
                    var clinicalUserListItem = await BuildClinicalUserSection(supportTeam.NamedMidwife);
                    UserSupportTeamGroups.Add(new GenericListViewGroup(AppResources.MyMidwife, new List<GenericListViewItem> { clinicalUserListItem }));
                }

                //Care Team Section
                if (supportTeam.ClinicalTeam?.ClinicalUsers?.Count > 0)
                {
                    var clinicalTeamGroup = new GenericListViewGroup(AppResources.MyCareTeam, new List<GenericListViewItem>());

                    foreach (ClinicalUser user in supportTeam.ClinicalTeam.ClinicalUsers)
                    {
                        // Users are built one at a time, so each image lookup finishes before the
                        // next starts.
                        clinicalTeamGroup.Items.Add(await BuildClinicalUserSection(user));
                    }

                    UserSupportTeamGroups.Add(clinicalTeamGroup);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one part way through building, shows the load error, and
                // groups already added are still mapped below.
                ErrorText = AppResources.CareTeamLoadingError;
                await LogService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(), ex);
            }

            // Runs after both success and failure, and a null collection maps nothing. Matching is
            // by header text, so it depends on the headers equalling the resource strings used
            // when the groups were built.
            foreach (var item in UserSupportTeamGroups ?? Enumerable.Empty<GenericListViewGroup>())
            {
                if (item.Header == AppResources.MyConsultant)
                {
                    Consultant = item;
                }
                if (item.Header == AppResources.MyMidwife)
                {
                    Midwife = item;
                }
                if (item.Header == AppResources.MyCareTeam)
                {
                    CareTeam = item;
                }
            }

            // Set even after an error, so the page leaves its loading state and can show
            // ErrorText.
            LeafletsDownloaded = true;
            Busy = false;
        }

        internal async Task NavigateBackAsync()
        {
            Busy = true;
            // Prism reads useModalNavigation and animated to go back from a modally shown page
            // with animation.
            var navParams = new NavigationParameters
            {
                { "useModalNavigation", true },
                { "animated", true }
            };

            await Navigation.GoBackAsync(navParams);

            Busy = false;
        }

        #endregion

        #region Private

        /// <summary>
        /// Turns one clinical user into a list item. Connectivity is read again here and passed to
        /// the image service with the picture id, the large profile image type and a relative path
        /// built from _entityId and that id, e.g. api/SupportTeamApi/GetImage/{entity}/{picture}. A
        /// user without a picture id, or a lookup returning null or empty, gets the bundled default
        /// person image; otherwise the returned path is resolved under the temp folder. The title
        /// joins forename and surname with one space.
        /// </summary>
        private async Task<GenericListViewItem> BuildClinicalUserSection(ClinicalUser clinicalUser)
        {
            var hasConnectivity = ConnectivityService.NetworkAccess == Microsoft.Maui.Networking.NetworkAccess.Internet;
            var displayphoto = clinicalUser.DisplayPictureId.HasValue ? await _imageService.GetImagePathAsync(clinicalUser.DisplayPictureId.Value, Priderel.PatientPortal.ServiceModels.Diary.NoteImageType.MobileLargeProfile, "SupportTeamDisplayPicture", $"api/SupportTeamApi/GetImage/{_entityId}/{clinicalUser.DisplayPictureId.Value}", GetCurrentCancellationToken(), hasConnectivity).ConfigureAwait(false) : null;

            return new GenericListViewItem
            {
                Id = clinicalUser.UserId,
                Title = $"{clinicalUser.Forename} {clinicalUser.Surname}",
                Content = clinicalUser.Bio,
                ImagePath = string.IsNullOrEmpty(displayphoto) ? ImageSource.FromFile("defaultpersonimage.png") : GetFullPath(displayphoto),
                ExpandForContent = true,
                Type = _userSupportTeamCellKey,
            };
        }
        /// <summary>
        /// Resolves a relative path against the system temp folder, so profile.png becomes the temp
        /// folder plus profile.png. Path.Combine returns a rooted path unchanged.
        /// </summary>
        private string GetFullPath(string shortPath)
        {
            return System.IO.Path.Combine(System.IO.Path.GetTempPath(), shortPath);
        }

        #endregion

        #endregion

    }
}
