using BadgerNotes.Helpers;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Models.Navigation;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Navigation;

namespace BadgerNotes.ViewModels
{
    /// <summary>
    /// Stands while a newly chosen care record is selected and its roles and care location
    /// preferences load, then resets the app to the record's route.
    /// </summary>
    public class SelectedCarePlanLoadingPageViewModel : AppBaseViewModel
    {
        private readonly IMembershipService _membershipService;
        private readonly IPreferencesService _preferencesService;
        private readonly IAppInstanceService _appInstanceService;

        public SelectedCarePlanLoadingPageViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService,
            IAuthService authService, IMembershipService membershipService, IPreferencesService preferencesService, IAppInstanceService appInstanceService, IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
        {
            _membershipService = membershipService;
            _preferencesService = preferencesService;
            _appInstanceService = appInstanceService;
        }

        public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
        {
            Busy = true;

            // The flyout passes a Guid; a record chosen elsewhere may come as its text.
            var selectedEntityId = Guid.Parse(parameters[NavigationParams.SelectedEntityId].ToString());

            await AuthService.ChangeSelectedEntity(selectedEntityId);

            // The services' stamps are per service, not per record: the new record's pages refresh.
            _appInstanceService.ClearLastRefreshDictionary();
            await _membershipService.UpdateUserRolesAsync(GetCurrentCancellationToken());

            var careRecordType = await _membershipService.GetRoleEntityTypeAsync(selectedEntityId);
            await GetCareLocationPreferencesAsync(selectedEntityId, careRecordType);

            var route = await _membershipService.GetRoleNavigationRouteAsync(selectedEntityId);

            var navParams = new NavigationParameters
            {
                { NavigationParams.SelectedEntityId, selectedEntityId },
                { NavigationParams.CareRecordType, careRecordType },
                { KnownNavigationParameters.Animated, false }
            };

            if (careRecordType == CareRecordType.BabyDiary)
                navParams.Add(NavigationParams.HasBabyCareRecordReportsAccess, await _membershipService.HasBabyCareRecordReportsAccessAsync(selectedEntityId));

            // The route is absolute, so the flyout is rebuilt around the record's page.
            await Navigation.NavigateAsync(route, navParams);

            Busy = false;

            await base.OnNavigatedToNewAsync(parameters);
        }

        /// <summary>
        /// Fetched now so the record's pages find them stored; a failure only goes to the log.
        /// </summary>
        private async Task GetCareLocationPreferencesAsync(Guid entityId, CareRecordType recordType)
        {
            try
            {
                if (recordType == CareRecordType.MaternityNotes)
                    await _preferencesService.GetMaternityPreferencesAsync(entityId, GetCurrentCancellationToken(), forceRefresh: true);
                else if (recordType == CareRecordType.BabyDiary)
                    await _preferencesService.GetNeonatalPreferencesAsync(entityId, GetCurrentCancellationToken(), forceRefresh: true);
            }
            catch (Exception ex)
            {
                await LogService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(), ex);
            }
        }
    }
}
