/*
 * Shows the delete-account information page and, when a care record type was passed in, lets the
 * user open hospital contacts for it. Arrival stores that type, sets ShowHospitalContacts and
 * sends an analytics event. The type is then forwarded to HospitalContactsPage; going back uses
 * modal, animated navigation. Both commands follow CanExecute and set Busy around their
 * navigation.
 */
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.EventTracker.Enums;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;
using System.Threading.Tasks;

namespace BadgerNotes.ViewModels
{
    public class DeleteAccountPageViewModel : AppBaseViewModel
    {
        private CareRecordType _recordType;
        private bool _showHospitalContacts;

        public bool ShowHospitalContacts
        {
            get => _showHospitalContacts;
            set => SetProperty(ref _showHospitalContacts, value);
        }

        public DelegateCommand BackCommand { get; }
        public DelegateCommand OpenHospitalContactsCommand { get; }

        
        public DeleteAccountPageViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService, IAuthService authService,
            IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
        {
            // Commands setup
            BackCommand = new DelegateCommand(async () => await NavigateBackAsync()).ObservesCanExecute(() => CanExecute);
            OpenHospitalContactsCommand = new DelegateCommand(async () => await OpenHospitalContactsAsync())
                .ObservesCanExecute(() => CanExecute);
        }

        public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
        {
            // _recordType is set only when a value is passed; ShowHospitalContacts uses the same
            // check, so the contacts option appears only when there is a type to forward.
            if (parameters["careRecordType"] != null)
                _recordType = (CareRecordType)parameters["careRecordType"];

            ShowHospitalContacts = parameters["careRecordType"] != null;

            // The analytics event is sent on every new arrival, with or without a record type.
            EventTracker.SendEvent(AnalyticsEventType.PageDeleteAccountInfo);

            await base.OnNavigatedToNewAsync(parameters);
        }

        internal async Task OpenHospitalContactsAsync()
        {
            Busy = true;

            // The stored _recordType is forwarded so the contacts page opens for the same care
            // record type.
            var navigationParameters = new NavigationParameters
                {
                    { "careRecordType", _recordType },
                    { "useModalNavigation", true }
                };

            await Navigation.NavigateAsync("HospitalContactsPage", navigationParameters);

            Busy = false;
        }
        internal async Task NavigateBackAsync()
        {
            Busy = true;

            // Back is modal and animated; Busy is cleared only after GoBackAsync finishes.
            var navigationParameters = new NavigationParameters
                {
                    { "useModalNavigation", true },
                    { "animated", true }
                };

            await Navigation.GoBackAsync(navigationParameters);
            Busy = false;
        }
    }
}
