using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;

namespace BadgerNotes.ViewModels
{
    /// <summary>
    /// The main tabs; the page builds the tabs for the record's type and asks here whether a baby
    /// diary gets its reports tab.
    /// </summary>
    public class MainTabsPageViewModel : AppBaseViewModel
    {
        private readonly IMembershipService _membershipService;

        public MainTabsPageViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService, IAuthService authService, IMembershipService membershipService, IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
        {
            _membershipService = membershipService;
        }

        public Task<bool> ShouldDisplayBabyCareRecordReportsTabAsync(Guid entityId) => _membershipService.HasBabyCareRecordReportsAccessAsync(entityId);
    }
}
