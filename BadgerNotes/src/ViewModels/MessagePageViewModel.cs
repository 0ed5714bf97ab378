/*
 * Displays a single inbox message handed over through navigation under "selectedMessage", and
 * offers a command that closes the modal page with animation.
 */
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Prism.Commands;
using Priderel.PatientPortal.ServiceModels.PushNotifications;
using Prism.Navigation;
using System.Threading.Tasks;

namespace BadgerNotes.ViewModels
{
    public class MessagePageViewModel : AppBaseViewModel
    {
        private InboxMessage _message;

        public InboxMessage Message
        {
            get => _message;
            set
            {
                SetProperty(ref _message, value);
                // SetProperty raises a change only when the value differs. The parameterless
                // RaisePropertyChanged takes the caller name "Message", so bindings are notified
                // again even when the same instance is reassigned.
                RaisePropertyChanged();
            }
        }

        public DelegateCommand BackCommand { get; }

        public MessagePageViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService, IAuthService authService, IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
        {
            BackCommand = new DelegateCommand(async () =>
            {
                await NavigateBackAsync();
            }).ObservesCanExecute(() => CanExecute);
        }

        public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
        {
            // The navigation parameter must hold a value castable to InboxMessage; otherwise this
            // cast throws.
            Message = (InboxMessage)parameters["selectedMessage"];
            await base.OnNavigatedToNewAsync(parameters);
        }

        internal async Task NavigateBackAsync()
        {
            Busy = true;

                var parameters = new NavigationParameters
                {
                    { "useModalNavigation", true },
                    { "animated", true }
                };

                // The same modal, animated options the inbox page uses when it goes back.
                await Navigation.GoBackAsync(parameters);
            
            Busy = false;
        }
    }
}
