/*
 * Loads the user's care records from updated roles on arrival, then lets the user flip one
 * record's hidden state through ChangeVisibilityAsync. Every command goes through InvokeAsync and
 * is disabled while CanExecute is false. The loading, changing and navigating methods raise Busy
 * around their awaited service calls. The record model is changed in place, so the bound list
 * needs no reload after a successful change.
 */
using System.Collections.ObjectModel;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Microsoft.Maui.Networking;
using Priderel.PatientPortal.ServiceModels.CareRecord.ManageCareRecords;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels
{
    /// <summary>
    /// Lists every care record, hidden ones included, and hides or shows the tapped one. The server
    /// decides whether a change is allowed (ManageCareRecordsUtilities); a refused change is
    /// explained and leaves the record as it was.
    /// </summary>
    public class ManageCareRecordsViewModel : AppBaseViewModel
    {
        private readonly IMembershipService _membershipService;
        private readonly IManageCareRecordsService _manageCareRecordsService;
        /// <summary>
        /// Replaced as a whole on arrival. After that, ChangeVisibilityAsync changes only a
        /// record's IsHidden, in place.
        /// </summary>
        private ObservableCollection<CareRecordModel> _careRecords = [];

        public ObservableCollection<CareRecordModel> CareRecords
        {
            get => _careRecords;
            set => SetProperty(ref _careRecords, value);
        }

        public DelegateCommand BackCommand { get; }

        public DelegateCommand ShowInfoCommand { get; }

        public DelegateCommand<CareRecordModel> CareRecordVisibilityChangeCommand { get; }

        public ManageCareRecordsViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService, IAuthService authService,
            IMembershipService membershipService, IManageCareRecordsService manageCareRecordsService, IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
        {
            _membershipService = membershipService;
            _manageCareRecordsService = manageCareRecordsService;

            Title = AppResources.ManageCareRecord;

            BackCommand = new DelegateCommand(async () => await InvokeAsync(NavigateBackAsync)).ObservesCanExecute(() => CanExecute);

            ShowInfoCommand = new DelegateCommand(async () => await InvokeAsync(() => PopupService.ShowInformationPopup(AppResources.ManageCareRecordsInfo)))
                .ObservesCanExecute(() => CanExecute);

            CareRecordVisibilityChangeCommand = new DelegateCommand<CareRecordModel>(async careRecord =>
            {
                await InvokeAsync(() => ChangeVisibilityAsync(careRecord));
            }).ObservesCanExecute(() => CanExecute);
        }

        public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
        {
            Busy = true;

            // Roles are fetched through UpdateAndGetUserRolesAsync before the list is built, and
            // GetCareRecords turns those roles into the records shown.
            var roles = await _membershipService.UpdateAndGetUserRolesAsync(GetCurrentCancellationToken());
            CareRecords = new ObservableCollection<CareRecordModel>(_membershipService.GetCareRecords(roles));

            Busy = false;

            // The base navigation handling runs only after the list is in place.
            await base.OnNavigatedToNewAsync(parameters);
        }

        /// <summary>
        /// Asks for the opposite of the record's visibility. Once the server agrees, the stored roles
        /// are refreshed, a hidden selected record gives way to the most recent visible one, and the
        /// flyout reloads when it next appears.
        /// </summary>
        internal async Task ChangeVisibilityAsync(CareRecordModel careRecord)
        {
            // Offline, nothing is sent, Busy is never raised and the record keeps its state.
            if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
            {
                await PopupService.ShowInformationPopup(AppResources.GeneralOfflineWarning);
                return;
            }

            Busy = true;

            // The request is the opposite of the current flag: a record with IsHidden false is
            // sent hide = true, and a hidden one is sent hide = false.
            var hide = !careRecord.IsHidden;
            var result = await _manageCareRecordsService.UpdateCareRecordsVisibilityAsync(careRecord.Id, hide, GetCurrentCancellationToken());

            // Any result other than Success is a refusal. Busy is cleared before the popup, the
            // two known refusals get their own message, and every other result gets the general
            // failure text.
            if (result != ManageCareRecordsResult.Success)
            {
                Busy = false;
                await PopupService.ShowInformationPopup(result switch
                {
                    ManageCareRecordsResult.LastRemainingVisibleEntityFailure => AppResources.ManageCareRecordsLastVisibleRecord,
                    ManageCareRecordsResult.EntityNotClosedFailure => AppResources.ManageCareRecordsOpenRecord,
                    _ => AppResources.ManageCareRecordsUpdateFailed
                });
                return;
            }

            // The model changes only after success, so a refused change needs nothing undone.
            careRecord.IsHidden = hide;
            await _membershipService.UpdateUserRolesAsync(GetCurrentCancellationToken());

            var user = await AuthService.GetCurrentUserCredentials();
            // Only hiding the currently selected record moves the selection. Showing a record, or
            // hiding a different one, leaves the selection as it is. The credentials are read
            // after the roles refresh.
            if (hide && user.SelectedEntityId == careRecord.Id)
                await _membershipService.SelectMostRecentVisibleEntity();

            // A static flag, read by the flyout's view model rather than passed to it.
            AppFlyoutPageViewModel.RequireRefresh = true;

            Busy = false;
        }

        internal async Task NavigateBackAsync()
        {
            Busy = true;

            var navParams = new NavigationParameters { { KnownNavigationParameters.UseModalNavigation, true } };
            await Navigation.GoBackAsync(navParams);

            Busy = false;
        }
    }
}
