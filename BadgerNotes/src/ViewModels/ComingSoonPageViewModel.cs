/*
 * Backs a placeholder page whose only action closes it by navigating back.
 */
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;
using System.Threading.Tasks;

namespace BadgerNotes.ViewModels
{
    public class ComingSoonPageViewModel : AppBaseViewModel
    {
        #region Public Properties

        public DelegateCommand ContinueCommand { get; }

        #endregion

        #region Constructor

        public ComingSoonPageViewModel(IBaseServiceContainer baseServiceContainer,
                                       ILogService logService,
                                       IAuthService authService,
                                       IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
        {
            // The command's availability follows the base CanExecute property.
            ContinueCommand = new DelegateCommand(async () => { await ClosePageAsync(); }).ObservesCanExecute(() => CanExecute);
        }

        #endregion

        #region Methods

        #region Internal

        /// <summary>
        /// Marks the view model busy around the back navigation. The flag is cleared after the
        /// await, which may resume off the original thread because of ConfigureAwait(false).
        /// </summary>
        internal async Task ClosePageAsync()
        {
            Busy = true;
            await Navigation.GoBackAsync().ConfigureAwait(false);
            Busy = false;
        }
        #endregion

        #endregion
    }
}
