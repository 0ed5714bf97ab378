/*
 * Backs the page shown when the user has no open care record, offering a command that opens the
 * care plan add page. The command is gated by the base view model's CanExecute.
 */
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BadgerNotes.ViewModels
{
    public class NoOpenCareRecordPageViewModel : AppBaseViewModel
    {
        public DelegateCommand AddCareRecordCommand { get; }

        public NoOpenCareRecordPageViewModel(
            IBaseServiceContainer baseServiceContainer,
            ILogService logService,
            IAuthService authService)
            : base(baseServiceContainer, logService, authService)
        {
            AddCareRecordCommand = new DelegateCommand(
                async () => await InvokeAsync(AddCareRecord)).ObservesCanExecute(() => CanExecute);
        }

        /// <summary>
        /// Shows the offline warning instead of navigating when there is no internet access.
        /// Otherwise it pushes CarePlanAddPage modally inside a navigation page, keeping Busy set
        /// meanwhile.
        /// </summary>
        internal async Task AddCareRecord()
        {
            Busy = true;

            if (ConnectivityService.NetworkAccess != Microsoft.Maui.Networking.NetworkAccess.Internet)
            {
                await PopupService.ShowInformationPopup(AppResources.CareRecordAddOfflineWarning);
                Busy = false;

                return;
            }

            await Navigation.NavigateAsync("NavigationPage/CarePlanAddPage", useModalNavigation: true);

            Busy = false;
        }
    }
}
