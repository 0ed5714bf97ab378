using BadgerNotes.Helpers;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Models.MessageTypes;
using BadgerNotes.Models.Navigation;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Microsoft.Maui.Networking;
using Priderel.Shared.Mobile.Framework.CustomControls.FlyoutView;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;

namespace BadgerNotes.ViewModels
{
    /// <summary>
    /// The flyout menu: the user's visible care records with the selected one marked, the pages the
    /// menu opens and the app's version. Choosing a record switches to it through
    /// SelectedCarePlanLoadingPage; a page that adds a record asks for that switch through
    /// IFlyoutService.
    /// </summary>
    public class AppFlyoutPageViewModel : AppBaseViewModel
    {
        private const string AddCareRecordRoute = "NavigationPage/AddCareRecordPage";
        private const string FriendsAndFamilyRoute = "NavigationPage/FriendsAndFamilyPage";
        private const string GpAccessRoute = "NavigationPage/ExternalLinkPage";
        private const string LogoutRoute = "Logout";

        private readonly IMembershipService _membershipService;
        private readonly IAppInstanceService _appInstanceService;
        private readonly ILogOutService _logOutService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IFlyoutService _flyoutService;
        private readonly FlyoutNavigationItem _careTeamItem;
        private readonly List<FlyoutNavigationItem> _careRecordOptions;
        private List<CareRecordModel> _careRecords = [];
        private CareRecordModel _selectedCareRecord;
        private bool _hideCareTeamOption;

        /// <summary>
        /// Set by a page that changes which records are visible; the flyout reloads its records
        /// the next time it appears.
        /// </summary>
        public static bool RequireRefresh { get; set; }

        public List<FlyoutNavigationItem> FlyoutNavigationItems { get; }

        public List<CareRecordModel> CareRecords
        {
            get => _careRecords;
            set
            {
                if (SetProperty(ref _careRecords, value))
                    RaisePropertyChanged(nameof(HasCareRecords));
            }
        }

        public bool HasCareRecords => CareRecords.Any();

        /// <summary>
        /// Null when no visible record is selected; the options for a record are shown only while
        /// one is.
        /// </summary>
        public CareRecordModel SelectedCareRecord
        {
            get => _selectedCareRecord;
            set
            {
                if (SetProperty(ref _selectedCareRecord, value))
                    UpdateOptionVisibility();
            }
        }

        public string VersionInformation => _appInstanceService.VersionInformation;

        public DelegateCommand<FlyoutNavigationItem> NavigateToFlyoutRouteCommand { get; }

        public DelegateCommand<CareRecordModel> NavigateToCareRecordCommand { get; }

        public AppFlyoutPageViewModel(IBaseServiceContainer baseServiceContainer,
            ILogService logService,
            IAuthService authService,
            IMembershipService membershipService,
            IAppInstanceService appInstanceService,
            ILogOutService logOutService,
            IEventAggregator eventAggregator,
            IFlyoutService flyoutService,
            IAnalyticsLogger analyticsLogger)
            : base(baseServiceContainer, logService, authService, analyticsLogger)
        {
            _membershipService = membershipService;
            _appInstanceService = appInstanceService;
            _logOutService = logOutService;
            _eventAggregator = eventAggregator;
            _flyoutService = flyoutService;

            _careTeamItem = CreateItem(AppResources.MyCareTeam, "CommentSmile", "NavigationPage/CareTeamPage");

            // These open a page about the selected record, so they need one.
            _careRecordOptions =
            [
                CreateItem(AppResources.HospitalContactsPageTitle, "PhoneAlt", "NavigationPage/HospitalContactsPage"),
                _careTeamItem,
                CreateItem(AppResources.ShareNotesWithGpPageTitle, "ShareAlt", GpAccessRoute),
                CreateItem(AppResources.FeedbackListPageTitle, "CommentLines", "NavigationPage/FeedbackListPage")
            ];

            FlyoutNavigationItems =
            [
                .. _careRecordOptions,
                CreateItem(AppResources.FriendsPageTitle, "Globe", FriendsAndFamilyRoute),
                CreateItem(AppResources.CareRecordAdd, "FileSignature", AddCareRecordRoute),
                CreateItem(AppResources.ManageCareRecord, "Eye", "NavigationPage/ManageCareRecordsPage"),
                CreateItem(AppResources.SettingsPageTitle, "EllipsisAlt", "NavigationPage/SettingsPage"),
                CreateItem(AppResources.FlyoutProfile, "InfoCircle", "NavigationPage/ProfilePage"),
                CreateItem(AppResources.FlyoutPrivacyNotice, "FileAlt", "NavigationPage/PrivacyNoticePage"),
                CreateItem(AppResources.FlyoutSystemTour, "Map", "NavigationPage/SystemTourPage"),
                CreateItem(AppResources.DeleteAccountPageTitle, "ExclamationTriangle", "NavigationPage/DeleteAccountPage"),
                CreateItem(AppResources.Logout, "Times", LogoutRoute)
            ];
            UpdateOptionVisibility();

            NavigateToFlyoutRouteCommand = new DelegateCommand<FlyoutNavigationItem>(async item =>
            {
                await InvokeAsync(() => NavigateToFlyoutRouteAsync(item));
            }).ObservesCanExecute(() => CanExecute);

            NavigateToCareRecordCommand = new DelegateCommand<CareRecordModel>(async careRecord =>
            {
                await InvokeAsync(() => NavigateToCareRecordAsync(careRecord.Id));
            }).ObservesCanExecute(() => CanExecute);

            _eventAggregator.GetEvent<SelectedEntityChangedMsg>().Subscribe(OnSelectedEntityChanged);
            _eventAggregator.GetEvent<HideCareTeamOptionMsg>().Subscribe(OnHideCareTeamOption);
            _flyoutService.RefreshRequested += OnRefreshRequested;
        }

        public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
        {
            await LoadCareRecordAsync();

            await base.OnNavigatedToNewAsync(parameters);
        }

        public override void Destroy()
        {
            // The event sources outlive this flyout, which a new one replaces on each absolute
            // navigation.
            _eventAggregator.GetEvent<SelectedEntityChangedMsg>().Unsubscribe(OnSelectedEntityChanged);
            _eventAggregator.GetEvent<HideCareTeamOptionMsg>().Unsubscribe(OnHideCareTeamOption);
            _flyoutService.RefreshRequested -= OnRefreshRequested;

            base.Destroy();
        }

        /// <summary>
        /// Reads the visible records from the stored roles (the pages that change them store them
        /// first) and marks the signed-in user's selected record.
        /// </summary>
        public async Task LoadCareRecordAsync()
        {
            var roles = await _membershipService.GetVisibleOfflineUserRolesAsync();
            var user = await AuthService.GetCurrentUserCredentials();
            var careRecords = _membershipService.GetCareRecords(roles);

            foreach (var careRecord in careRecords)
                careRecord.IsSelected = careRecord.Id == user?.SelectedEntityId;

            CareRecords = careRecords;
            SelectedCareRecord = careRecords.FirstOrDefault(careRecord => careRecord.IsSelected);
            // The system tour follows the selected record's type; with none selected it is the maternity one.
            _appInstanceService.DefaultCareRecordType = SelectedCareRecord?.RecordType ?? default;
        }

        internal async Task NavigateToFlyoutRouteAsync(FlyoutNavigationItem item)
        {
            if (Equals(item, null))
                return;

            if (item.Route == LogoutRoute)
            {
                await LogoutAsync();
                return;
            }

            var onlineOnlyWarning = item.Route switch
            {
                AddCareRecordRoute => AppResources.CareRecordAddOfflineWarning,
                FriendsAndFamilyRoute => AppResources.FriendsFlyoutOfflineWarning,
                _ => null
            };

            if (onlineOnlyWarning != null && ConnectivityService.NetworkAccess != NetworkAccess.Internet)
            {
                await PopupService.ShowInformationPopup(onlineOnlyWarning);
                return;
            }

            Busy = true;

            // Every menu page opens modally in its own NavigationPage; the record's type goes with
            // it for the pages that tell maternity notes from a baby diary.
            var navParams = new NavigationParameters { { KnownNavigationParameters.UseModalNavigation, true } };

            if (SelectedCareRecord != null)
                navParams.Add(NavigationParams.CareRecordType, SelectedCareRecord.RecordType);

            if (item.Route == GpAccessRoute)
                navParams.Add(NavigationParams.GpAccess, true);

            await Navigation.NavigateAsync(item.Route, navParams);

            Busy = false;
        }

        /// <summary>
        /// The loading page takes the detail's place, selects the record and moves on to its
        /// route.
        /// </summary>
        internal async Task NavigateToCareRecordAsync(Guid entityId)
        {
            Busy = true;

            var navParams = new NavigationParameters { { NavigationParams.SelectedEntityId, entityId } };
            await Navigation.NavigateAsync("NavigationPage/SelectedCarePlanLoadingPage", navParams);

            Busy = false;
        }

        internal async Task LogoutAsync()
        {
            Busy = true;

            if (!await PopupService.ShowConfirmPopup(AppResources.LogoutConfirm))
            {
                Busy = false;
                return;
            }

            await _logOutService.EndSession();

            NavigationParameters navParams = new() { { KnownNavigationParameters.Animated, false } };
            await Navigation.NavigateAsync("/NavigationPage/WelcomePage", navParams);

            Busy = false;
        }

        private async void OnSelectedEntityChanged(string _) => await InvokeAsync(LoadCareRecordAsync);

        private void OnHideCareTeamOption(bool hide)
        {
            _hideCareTeamOption = hide;
            UpdateOptionVisibility();
        }

        /// <summary>
        /// A record was added (and chosen) elsewhere: the new records are listed and the flyout
        /// switches to the chosen one.
        /// </summary>
        private async void OnRefreshRequested(Type requestedBy, string selectedEntityId) => await InvokeAsync(async () =>
        {
            await LoadCareRecordAsync();
            await NavigateToCareRecordAsync(Guid.Parse(selectedEntityId));
        });

        private void UpdateOptionVisibility()
        {
            foreach (var option in _careRecordOptions)
                option.IsVisible = SelectedCareRecord != null && (option != _careTeamItem || !_hideCareTeamOption);
        }

        private static FlyoutNavigationItem CreateItem(string text, string glyph, string route) => new()
        {
            Text = text,
            FontIcon = ResourceHelper.GetNamedResourceString(glyph),
            AutomationId = route.Split('/').Last(),
            Route = route
        };
    }
}
