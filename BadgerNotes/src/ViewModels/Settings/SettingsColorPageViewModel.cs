/*
 * Lists the available themes and lets the user switch to one. Initialize fills AppThemes from the
 * theme manager. Picking a theme asks for confirmation, then navigates to "/ThemeChangePage" with
 * the chosen theme. Cancel goes back with modal navigation. Both commands observe CanExecute, and
 * each async method sets Busy while it awaits and clears it at the end.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Priderel.Shared.Mobile.Framework.Mvvm;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using BadgerNotes.Themes;
using Priderel.Shared.Mobile.Framework.Logging;

namespace BadgerNotes.ViewModels.Settings
{
    public class SettingsColorPageViewModel : AppBaseViewModel
    {
        private readonly IThemeManager _themeManager;

        private ObservableCollection<AppTheme> _appThemes;
        public ObservableCollection<AppTheme> AppThemes
        {
            get => _appThemes;
            set => SetProperty(ref _appThemes, value);
        }

        // Commands
        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand<AppTheme> SetThemeCommand { get; set; }

        public SettingsColorPageViewModel(IBaseServiceContainer baseServiceContainer,
            ILogService logService,
            IAuthService authService,
            IThemeManager themeManager,
            IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
        {
            _themeManager = themeManager;

            CancelCommand = new DelegateCommand(async () => await InvokeAsync(async () => await NavigateBackAsync())).ObservesCanExecute(() => CanExecute);
            SetThemeCommand = new DelegateCommand<AppTheme>(async p => await SetThemeAsync(p)).ObservesCanExecute(() => CanExecute);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            var items = _themeManager.GetThemes();
            // Assigning a new collection goes through SetProperty, so bindings are notified that
            // the whole list was replaced.
            AppThemes = new ObservableCollection<AppTheme>(items);
        }

        internal async Task SetThemeAsync(AppTheme theme)
        {
            Busy = true;

            // need to ask permission to change themes
            var isConfirmed = await PopupService.ShowConfirmPopup(Resources.Strings.AppResources.ThemeRedirectWarning);
            // On a declined prompt, Busy must be cleared before the early return, or it would stay
            // set.
            if (!isConfirmed)
            {
                Busy = false;
                return;
            }

            var navParams = new NavigationParameters
            {
                { "selectedTheme", theme },
                { "animated", false }
            };
            // The leading "/" makes this an absolute Prism navigation, which resets the navigation
            // stack. Passing false for "animated" asks for no transition animation.
            await Navigation.NavigateAsync("/ThemeChangePage", navParams);

            Busy = false;
        }

        internal async Task NavigateBackAsync()
        {
            Busy = true;

            var navParams = new NavigationParameters
            {
                { "useModalNavigation", true }
            };
            // With useModalNavigation set to true, Prism goes back from the modal stack, which
            // matches how this page is dismissed.
            await Navigation.GoBackAsync(navParams);

            Busy = false;
        }
    }
}
