/*
 * Builds the onboarding tour pages that a tour screen binds to, and handles the three buttons that
 * screen can trigger. On each new navigation to the page, it reads the app's default care record
 * type and fills SystemTourItems with either a baby diary set or a maternity set. Two maternity
 * pages carry buttons whose commands are created in the constructor, so those commands exist
 * before any item refers to them. Two commands set Busy while they open modal pages or close the
 * current one, and the manage-records command first checks for an internet connection.
 */
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using BadgerNotes.Models.SystemTour;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;
using BadgerNotes.Models.CareRecord;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;

namespace BadgerNotes.ViewModels
{
    /// <summary>
    /// View model for the tour screen: it owns the list of tour pages and the navigation commands
    /// shown on them.
    /// </summary>
    public class SystemTourPageViewModel : BadgerNotes.ViewModels.BaseViewModels.AppBaseViewModel
    {
        #region -- Public properties --
        private List<SystemTourItem> _systemTourItems;
        /// <summary>
        /// Supplies the default care record type that decides which tour is built.
        /// </summary>
        private readonly IAppInstanceService _appInstanceService;

        public List<SystemTourItem> SystemTourItems
        {
            get => _systemTourItems;
            set
            {
                // The explicit RaisePropertyChanged below notifies bindings even if SetProperty
                // treated the new list as unchanged.
                SetProperty(ref _systemTourItems, value);
                RaisePropertyChanged(nameof(SystemTourItems));
            }
        }
        #endregion
        #region -- Constructor --
        /// <summary>
        /// Each command wraps an async method in a lambda, so the command fires the navigation
        /// without the caller awaiting it.
        /// </summary>
        public SystemTourPageViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService, IAuthService authService, IAppInstanceService appInstanceService,
            IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
        {
            _appInstanceService = appInstanceService;
            // The commands are assigned here rather than in OnNavigatedToNewAsync because the
            // maternity tour items copy ShowNotificationSettingsCommand and
            // ManageCareRecordsCommand into ButtonCommand when the list is built.
            CloseCommand = new DelegateCommand(async () => await CancelAsync());
            ShowNotificationSettingsCommand = new DelegateCommand(async () => await ShowNotificationSettingsAsync());
            ManageCareRecordsCommand = new DelegateCommand(async () => await ManageCareRecordsAsync());
        }
        #endregion

        #region -- Overrides --
        /// <summary>
        /// Rebuilds the tour list on every new navigation, then defers to the base implementation.
        /// The baby diary tour has four pages with no buttons; any other care record type gets
        /// eight pages, two of them with buttons.
        /// </summary>
        public override Task OnNavigatedToNewAsync(INavigationParameters parameters)
        {
            // Note -- Add additional items here
            Application.Current.Resources.TryGetValue("Bars", out var barsGlyph);

            // Only an exact BabyDiary match takes this branch; every other CareRecordType value,
            // including ones added later, falls through to the maternity tour.
            if (_appInstanceService.DefaultCareRecordType == CareRecordType.BabyDiary)
            {
                // Welcome and help pages use full-width banners with the bars glyph; the middle
                // two pages show tab screenshots.
                SystemTourItems = new List<SystemTourItem>
                {
                    new()
                    {
                        // Title is shared with the maternity welcome page; only the description
                        // differs.
                        Title = AppResources.SystemTourWelcomeTitle,
                        Description = AppResources.SystemTourBabyDiaryWelcomeDescription,
                        MainImageSource = ImageSource.FromFile("systemtourwelcomebanner.png"),
                        IsFullWidthImage = true,
                        SupplementaryIcon = barsGlyph?.ToString(),
                    },
                    new()
                    {
                        Title = AppResources.SystemTourBabyDiaryTimelineTitle,
                        Description = AppResources.SystemTourBabyDiaryTimelineDescription,
                        MainImageSource = ImageSource.FromFile("systemtourbabydiarytimelinetab.png")
                    },
                    new()
                    {
                        Title = AppResources.SystemTourBabyDiaryLibraryTitle,
                        Description = AppResources.SystemTourBabyDiaryLibraryDescription,
                        MainImageSource = ImageSource.FromFile("systemtourbabydiarylibrarytab.png")
                    },
                    new()
                    {
                        Title = AppResources.SystemTourBabyDiaryHelpTitle,
                        Description = AppResources.SystemTourBabyDiaryHelpDescription,
                        MainImageSource = ImageSource.FromFile("systemtourhelpbanner.png"),
                        IsFullWidthImage = true,
                        SupplementaryIcon = barsGlyph?.ToString(),
                    }
                };
            }
            else
            {
                // Pages two and three are the only ones with ButtonText and ButtonCommand, and the
                // folder image on page three is shrunk with ImageScale 0.6.
                SystemTourItems = new List<SystemTourItem>
                {
                    new()
                    {
                        // First page mirrors the baby diary welcome page apart from its
                        // description.
                        Title = AppResources.SystemTourWelcomeTitle,
                        Description = AppResources.SystemTourMaternityWelcomeDescription,
                        MainImageSource = ImageSource.FromFile("systemtourwelcomebanner.png"),
                        IsFullWidthImage = true,
                        SupplementaryIcon = barsGlyph?.ToString(),
                    },
                    new()
                    {
                        Title = AppResources.SystemTourNotificationsTitle,
                        Description = AppResources.SystemTourNotificationsDescription,
                        ButtonText = AppResources.SystemTourSetupNotifications,
                        ButtonCommand = ShowNotificationSettingsCommand,
                        MainImageSource = ImageSource.FromFile("systemtournotificationsicon.png"),
                    },
                    new ()
                    {
                        Title = AppResources.SystemTourManageCareRecords,
                        Description = AppResources.SystemTourManageCareRecordsDescription,
                        ButtonText = AppResources.SystemTourManageCareRecordsButton,
                        ButtonCommand = ManageCareRecordsCommand,
                        MainImageSource = ImageSource.FromFile("folder.png"),
                        ImageScale = 0.6
                    },
                    new()
                    {
                        Title = AppResources.SystemTourCarePlanTitle,
                        Description = AppResources.SystemTourCarePlanDescription,
                        MainImageSource = ImageSource.FromFile("systemtourmaternitycareplantab.png")
                    },
                    new()
                    {
                        Title = AppResources.SystemTourMaternityTitle,
                        Description = AppResources.SystemTourMaternityDescription,
                        MainImageSource = ImageSource.FromFile("systemtourmaternitytab.png")
                    },
                    new()
                    {
                        Title = AppResources.SystemTourConversationsTitle,
                        Description = AppResources.SystemTourConversationsDescription,
                        MainImageSource = ImageSource.FromFile("systemtourmaternityconversationstab.png")
                    },
                    new()
                    {
                        Title = AppResources.SystemTourMaternityLeafletsTitle,
                        Description = AppResources.SystemTourMaternityLeafletsDescription,
                        MainImageSource = ImageSource.FromFile("systemtourmaternitylibrarytab.png")
                    },
                    new()
                    {
                        Title = AppResources.SystemTourMaternityHelpTitle,
                        Description = AppResources.SystemTourMaternityHelpDescription,
                        MainImageSource = ImageSource.FromFile("systemtourhelpbanner.png"),
                        IsFullWidthImage = true,
                        SupplementaryIcon = barsGlyph?.ToString(),
                    }
                };
            }
            // The list is assigned before the base call, so it is already set when the base
            // navigation handling runs.
            return base.OnNavigatedToNewAsync(parameters);
        }

        /// <summary>
        /// Drops the tour list, and with it the image sources and command references, before the
        /// base teardown runs.
        /// </summary>
        public override void Destroy()
        {
            SystemTourItems = null;
            base.Destroy();
        }
        #endregion

        #region -- Public properties --
        /// <summary>
        /// Getter-only commands, set once in the constructor and never replaced.
        /// </summary>
        public DelegateCommand CloseCommand { get; }
        public DelegateCommand ShowNotificationSettingsCommand { get; }
        public DelegateCommand ManageCareRecordsCommand { get; }
        #endregion
       
        #region -- Commands --
        /// <summary>
        /// Opens the notification settings page modally with animation; the tour page stays
        /// underneath.
        /// </summary>
        internal async Task ShowNotificationSettingsAsync()
        {
            var navigationParameters = new NavigationParameters
            {
                { "animated", true },
                { "useModalNavigation", true },
            };

            await Navigation.NavigateAsync("NotificationModifyPage", navigationParameters);
        }
        #endregion
        #region -- Navigation --
        /// <summary>
        /// Sets Busy for the duration of the check and navigation. Only NetworkAccess.Internet
        /// continues; any other state, for example ConstrainedInternet, Local or None, shows the
        /// offline popup, clears Busy and returns without navigating.
        /// </summary>
        internal async Task ManageCareRecordsAsync()
        {
            Busy = true;

            if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
            {
                await PopupService.ShowInformationPopup(AppResources.GeneralOfflineWarning);
                Busy = false;
                return;
            }

            var navigationParameters = new NavigationParameters
            {
                { "useModalNavigation", true },
            };

            // The "NavigationPage/" prefix opens the records page inside its own navigation page,
            // so it can push further pages within the modal.
            await Navigation.NavigateAsync("NavigationPage/ManageCareRecordsPage", navigationParameters);
            // Busy is cleared only after the awaited navigation call returns.
            Busy = false;
        }
        /// <summary>
        /// Closes the tour by going back with modal navigation, matching how the tour screen is
        /// expected to be shown.
        /// </summary>
        internal async Task CancelAsync()
        {
            Busy = true;

            var navigationParameters = new NavigationParameters
            {
                { "useModalNavigation", true },
            };
            // ConfigureAwait(false) does not resume on the captured context, so the Busy = false
            // that follows may run off the UI thread.
            await Navigation.GoBackAsync(navigationParameters).ConfigureAwait(false);

            Busy = false;
        }
        #endregion
    }
}
