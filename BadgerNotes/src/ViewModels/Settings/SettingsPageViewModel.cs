/*
 * Presents the settings screen as two grouped lists of menu items, each item carrying a route, an
 * online-only flag and a warning text. Initialize builds the groups and Destroy clears them. Every
 * command runs through InvokeAsync and is gated by the base CanExecute. NavigateToPage blocks
 * online-only items when there is no internet, redirects the password item for non-standard
 * identity providers, opens the target modally and reports a failed navigation. Logout asks for
 * confirmation, ends the session and then replaces the navigation stack with the welcome page.
 */
using System.Net;
using Priderel.PatientPortal.ServiceModels.IdentityProviders;
using Prism.Commands;
using Prism.Navigation;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using BadgerNotes.Helpers;
using BadgerNotes.Models.Shared;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;

namespace BadgerNotes.ViewModels.Settings
{
    public class SettingsPageViewModel : AppBaseViewModel
    {
        private readonly ILogOutService _logoutService;
        private readonly IAppInstanceService _appInstanceService;
        /// <summary>
        /// Both groups are built in Initialize and set to null in Destroy, so they are empty before
        /// initialization.
        /// </summary>
        private GenericListViewGroup _personalisation;
        public GenericListViewGroup Personalisation
        {
            get => _personalisation;
            set => SetProperty(ref _personalisation, value);
        }

        private GenericListViewGroup _notifications;
        public GenericListViewGroup Notifications
        {
            get => _notifications;
            set => SetProperty(ref _notifications, value);
        }

        public DelegateCommand CancelCommand { get; set; }

        public DelegateCommand LogoutCommand { get; set; }

        public DelegateCommand<GenericListViewItem> NavigateToPageCommand { get; set; }

        public SettingsPageViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService,
            IAuthService authService, ILogOutService logoutService, IAppInstanceService appInstanceService, IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
        {
            _logoutService = logoutService;
            _appInstanceService = appInstanceService;

            CancelCommand = new DelegateCommand(async () =>
            {
                await InvokeAsync(async () =>
                {
                    await NavigateBack();
                });
            }).ObservesCanExecute(() => CanExecute);

            LogoutCommand = new DelegateCommand(async () =>
            {
                await InvokeAsync(async () =>
                {
                    await Logout();
                });
            }).ObservesCanExecute(() => CanExecute);

            // The command parameter is the tapped list item, and it is passed unchanged to
            // NavigateToPage.
            NavigateToPageCommand = new DelegateCommand<GenericListViewItem>(async flyoutItem =>
            {
                await InvokeAsync(() => NavigateToPage(flyoutItem));
            }).ObservesCanExecute(() => CanExecute);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            Personalisation = new()
            {
                Header = AppResources.SettingsGroupPersonalisation,
                Items =
                [
                    new GenericListViewItem
                    {
                        // NavigateToPage recognises this item by comparing its Title with this
                        // same resource string.
                        Title = AppResources.SettingsGroupSecChangePassword,
                        Url = "NavigationPage/ChangePasswordPage",
                        IsOnlineOnly = true,
                        OnlineOnlyWarning = AppResources.SettingsPasswordModifyOfflineWarning,
                        HasCellSeparator = true
                    },
                    new GenericListViewItem
                    {
                        Title = AppResources.SettingsGroupSecChangePinCode,
                        Url = "NavigationPage/ChangePinCodePage" 
                    }
                ]
            };
            
            Notifications = new GenericListViewGroup
            {
                Header = AppResources.SettingsGroupPerNotifications,
                Items =
                [
                    new GenericListViewItem
                    {
                        Title = AppResources.SettingsGroupPerNotificationContact,
                        Url = "NavigationPage/NotificationModifyPage",
                        IsOnlineOnly = true,
                        OnlineOnlyWarning = AppResources.SettingsNoticationsModifyOfflineWarning,
                        HasCellSeparator = true
                    },
                    new GenericListViewItem
                    {
                        Title = AppResources.SettingsGroupBackgroundColor,
                        Url = "NavigationPage/SettingsColorPage",
                        IsOnlineOnly = false
                    }
                ]
            };
        }

        public override void Destroy()
        {
            Personalisation = null;
            Notifications = null;
            base.Destroy();
        }

        internal async Task Logout()
        {
            Busy = true;

            // If the user declines, the session stays open and the busy flag is reset before
            // returning.
            if (!await PopupService.ShowConfirmPopup(AppResources.LogoutConfirm))
            {
                Busy = false;
                return;
            }

            // The session ends before navigation begins, so the welcome page opens after logout.
            await _logoutService.EndSession();

            DeviceService.BeginInvokeOnMainThread(async () =>
            {
                // The leading slash makes the route absolute, which replaces the whole navigation
                // stack with the welcome page, shown without animation.
                NavigationParameters navParams = new() { { "animated", false } };
                await Navigation.NavigateAsync($"/NavigationPage/WelcomePage", navParams);
            });

            Busy = false;
        }
        
        /// <summary>
        /// Navigates the the page from the tapped <paramref name="navItem"/>
        /// </summary>
        /// <param name="navItem"></param>
        internal async Task NavigateToPage(GenericListViewItem navItem)
        {
            // A null tapped item is ignored.
            if (Equals(navItem, null))
                return;

            // Online-only items open only with full internet access; otherwise the item's own
            // warning text is shown and nothing navigates.
            if (navItem.IsOnlineOnly && ConnectivityService.NetworkAccess != Microsoft.Maui.Networking.NetworkAccess.Internet)
            {
                await PopupService.ShowInformationPopup(navItem.OnlineOnlyWarning);
                Busy = false;
                return;
            }

            Busy = true;

            // Every settings target opens modally.
            NavigationParameters navParams = new() {{ "useModalNavigation", true }};

            //handle special use cases
            if (navItem.Title == AppResources.SettingsGroupSecChangePassword)
            {
                var providerType = await _appInstanceService.GetIdentityProviderTypeAsync();
                if (providerType != IdentityProviderType.Standard)
                {
                    //if not a direct identity provider (e.g. NHS Login) then redirect to change password for same IP with websites
                    navItem.Url = "NavigationPage/NhsLoginChangeDetailsPage";
                    navParams.Add("NhsLoginChangeDetails", AppResources.NhsLoginChangePassword);
                }
            }

            var result = await Navigation.NavigateAsync(navItem.Url, navParams);

            // A failed navigation shows the attempted route inside the failure message.
            if (!result.Success)
                await PopupService.ShowInformationPopup(string.Format(AppResources.SettingsPageNavFailure, navItem.Url));

            Busy = false;
        }

        /// <summary>
        /// Goes back
        /// </summary>
        internal async Task NavigateBack()
        {
            Busy = true;

            // Modal back navigation, which matches the way the settings targets are opened.
            NavigationParameters navParams = new() {{ "useModalNavigation", true }};
            await Navigation.GoBackAsync(navParams);

            Busy = false;
        }
    }
}
