using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;

namespace BadgerNotes.ViewModels;

/// <summary>
/// The library tab. Its page builds the leaflets and glossary tabs, each with a view model of its
/// own that is handed the tab's parameters.
/// </summary>
public class LibraryPageViewModel : AppBaseViewModel
{
    public LibraryPageViewModel(IBaseServiceContainer baseServiceContainer,
                                ILogService logService,
                                IAuthService authService,
                                IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer, logService, authService, analyticsLogger)
    {
    }
}
