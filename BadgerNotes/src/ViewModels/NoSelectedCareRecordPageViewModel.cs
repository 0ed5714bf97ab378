/*
 * Backs the page shown when no care record is selected. On every arrival, first or returning, it
 * asks the membership service whether open records exist and picks the matching pair of resource
 * strings for the records text and the help text. The add command first checks connectivity.
 * Offline, it shows a warning and stops; online, it opens the add-care-record page modally inside
 * a new navigation page.
 */
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels
{
    public class NoSelectedCareRecordPageViewModel : AppBaseViewModel
    {
        private readonly IMembershipService _membershipService;

        public DelegateCommand AddCareRecordCommand { get; }

        public bool HasOpenCareRecord
        {
            get => _hasOpenCareRecord;
            set => SetProperty(ref _hasOpenCareRecord, value);
        }

        public string CareRecordsText
        {
            get => _careRecordsText;
            set => SetProperty(ref _careRecordsText, value);
        }

        public string HelpText
        {
            get => _helpText;
            set => SetProperty(ref _helpText, value);
        }

        /// <summary>
        /// Defaults to true with empty texts until PrepareAsync has finished its first query.
        /// </summary>
        private bool _hasOpenCareRecord = true;
        private string _careRecordsText = string.Empty;
        private string _helpText = string.Empty;

        public NoSelectedCareRecordPageViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService, IAuthService authService, IMembershipService membershipService, IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
        {
            _membershipService = membershipService;

            AddCareRecordCommand = new DelegateCommand(async () =>
            {
                await InvokeAsync(AddCareRecordAsync);
            }).ObservesCanExecute(() => CanExecute);
        }

        public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
        {
            // Preparing on first navigation sets the texts before the base handler runs.
            await PrepareAsync();

            await base.OnNavigatedToNewAsync(parameters);
        }

        public override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            // Repeating the query on return navigation keeps the texts in line with records added
            // or closed since the page was first shown.
            await PrepareAsync();

            await base.OnNavigatedToAsync(parameters);
        }

        private async Task PrepareAsync()
        {
            // The property is assigned first and then branched on, so the flag and both texts
            // always come from the same service answer.
            HasOpenCareRecord = await _membershipService.HasOpenRecords();

            if (HasOpenCareRecord)
            {
                CareRecordsText = AppResources.OpenRecords;
                HelpText = AppResources.ViewPreviousCareRecordsHelpTextWhenOpenCareRecordExist;
            }
            else
            {
                CareRecordsText = AppResources.NoOpenRecords;
                HelpText = AppResources.ViewPreviousCareRecordsHelpTextWhenNoOpenCareRecord;
            }
        }

        #region Commands

        internal async Task AddCareRecordAsync()
        {
            Busy = true;

            // Any value other than Internet counts as offline, including None, Local,
            // ConstrainedInternet and Unknown.
            if (ConnectivityService.NetworkAccess != Microsoft.Maui.Networking.NetworkAccess.Internet)
            {
                await PopupService.ShowInformationPopup(AppResources.CareRecordAddOfflineWarning);

                // Busy is reset before the early return; skipping this would leave it set after
                // the warning.
                Busy = false;

                return;
            }

                var parameters = new NavigationParameters
                {
                    { "useModalNavigation", true },
                    { "animated", true }
                };

                // The "NavigationPage/AddCareRecordPage" path wraps the add page in its own
                // navigation page, which is pushed modally with animation.
                await Navigation.NavigateAsync("NavigationPage/AddCareRecordPage", parameters);
            
            Busy = false;
        }

        #endregion
    }
}
