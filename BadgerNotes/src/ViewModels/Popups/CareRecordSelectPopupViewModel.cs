/*
 * Filters the user's visible offline care records down to the ids passed in. It closes with either
 * the chosen record's id or no selection. Both commands go through GoBackAsync, which adds the
 * modal flag to whatever parameters it is given.
 */
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Models.Navigation;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels.Popups
{
    /// <summary>
    /// Lists the care records just added (the page passes their ids) and goes back with the one the
    /// user chooses; closing goes back without one.
    /// </summary>
    public class CareRecordSelectPopupViewModel : AppBaseViewModel
    {
        private readonly IMembershipService _membershipService;
        private List<CareRecordModel> _careRecords = [];

        public List<CareRecordModel> CareRecords
        {
            get => _careRecords;
            set => SetProperty(ref _careRecords, value);
        }

        public DelegateCommand<CareRecordModel> SelectCareRecordCommand { get; }

        public DelegateCommand CloseCommand { get; }

        public CareRecordSelectPopupViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService, IAuthService authService, IMembershipService membershipService, IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
        {
            _membershipService = membershipService;

            SelectCareRecordCommand = new DelegateCommand<CareRecordModel>(async careRecord =>
            {
                // The chosen id is returned under NavigationParams.SelectedEntityId. Closing
                // returns no such key, which is what tells the two outcomes apart.
                await InvokeAsync(() => GoBackAsync(new NavigationParameters { { NavigationParams.SelectedEntityId, careRecord.Id } }));
            }).ObservesCanExecute(() => CanExecute);

            CloseCommand = new DelegateCommand(async () => await InvokeAsync(() => GoBackAsync(new NavigationParameters())))
                .ObservesCanExecute(() => CanExecute);
        }

        public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
        {
            // A missing id list becomes empty, which filters out every record and leaves the popup
            // with no rows.
            var newEntityIds = parameters.GetValue<List<Guid>>(NavigationParams.PageFilterList) ?? [];
            // Records come from GetVisibleOfflineUserRolesAsync rather than a server refresh. Any
            // id passed in with no matching record there is dropped by the filter below.
            var roles = await _membershipService.GetVisibleOfflineUserRolesAsync();

            CareRecords = _membershipService.GetCareRecords(roles)
                .Where(careRecord => newEntityIds.Contains(careRecord.Id))
                .ToList();

            await base.OnNavigatedToNewAsync(parameters);
        }

        private async Task GoBackAsync(NavigationParameters navParams)
        {
            Busy = true;

            // The modal flag is added here for both callers, so neither command builds it itself.
            navParams.Add(KnownNavigationParameters.UseModalNavigation, true);
            await Navigation.GoBackAsync(navParams);

            Busy = false;
        }
    }
}
