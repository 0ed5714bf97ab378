/*
 * Applies the theme chosen on the previous page and then returns the user to the main route of
 * their selected record. It shows a message naming the theme, waits briefly, and asks the theme
 * manager to switch. If the resulting theme differs from the request, it falls back to Light and
 * tells the user. It then looks up the selected record's type, route and baby report access, and
 * navigates there on the main thread.
 */
using Prism.Navigation;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using BadgerNotes.Helpers;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Themes;
using BadgerNotes.ViewModels.BaseViewModels;

namespace BadgerNotes.ViewModels.Settings
{
    public class ThemeChangePageViewModel : AppBaseViewModel
    {
        private readonly IThemeManager _themeManager;
        private readonly IMembershipService _membershipService;

        private string _message;
        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public ThemeChangePageViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService,
            IAuthService authService, IThemeManager themeManager, IMembershipService membershipService, IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
        {
            _themeManager = themeManager;
            _membershipService = membershipService;
        }

        public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
        {
            // The selectedTheme parameter is required; its name fills the message and its id is
            // passed to the theme manager.
            var theme = (AppTheme)parameters["selectedTheme"];
            Message = string.Format(AppResources.ThemeSetMessage, theme.ThemeName);

            // The message is set before this 200 ms pause, so it is in place before the theme
            // changes.
            await Task.Delay(200);
            
            try
            {
                _themeManager.SetTheme(theme.ThemeId);
            }
            catch (Exception e)
            {
                // A failed theme change is logged under the current method name and rethrown, so
                // none of the navigation below runs.
                await LogService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(), e);
                throw;
            }

            // A theme that did not take effect is replaced by Light, and the user is told that the
            // chosen theme could not be set.
            if (_themeManager.CurrentTheme != theme.ThemeId)
            {
                // only handle light and dark themes at the moment ...
                _themeManager.SetTheme(ThemeType.Light);
                await PopupService.ShowInformationPopup(AppResources.ThemeNotSet);
            }

            // ConfigureAwait(false) means the code after this may run off the UI thread, which is
            // why navigation is dispatched to the main thread below.
            var user = await AuthService.GetCurrentUserCredentials().ConfigureAwait(false);
            var careRecordType = await _membershipService.GetRoleEntityTypeAsync(user.SelectedEntityId).ConfigureAwait(false);
            // An absolute route rebuilds the stack, so this page cannot be returned to; it is the
            // selected record's own route (main tabs, or the no-selection or no-data page).
            var route = await _membershipService.GetRoleNavigationRouteAsync(user.SelectedEntityId).ConfigureAwait(false);
            // A baby diary's tabs read its reports access from the route, as after the PIN; other records have none.
            var hasBabyCareRecordReportsAccess = careRecordType == CareRecordType.BabyDiary
                && await _membershipService.HasBabyCareRecordReportsAccessAsync(user.SelectedEntityId).ConfigureAwait(false);

            // Busy is reset only after the navigation awaited inside the main-thread callback
            // finishes.
            DeviceService.BeginInvokeOnMainThread(async () =>
            {
                NavigationParameters navParams = new()
                {
                    { "selectedEntityId", user.SelectedEntityId },
                    { "careRecordType", careRecordType },
                    { "animated", false },
                    { "hasBabyCareRecordReportsAccess", hasBabyCareRecordReportsAccess }
                };
                await Navigation.NavigateAsync(route, navParams);
                Busy = false;
            });

            await base.OnNavigatedToNewAsync(parameters);
        }
    }
}
