/*
 * Shows the message inbox for one entity, identified by the Guid that arrives as the
 * "selectedEntityId" navigation parameter. First navigation loads the inbox through the inbox
 * service into MessageList and sets IsInboxEmpty, and RefreshCommand runs the same load again.
 * Opening a message navigates modally to "MessagePage". If the message was unread, it is then
 * flagged read locally, reported to the service, and the service is asked to refresh its counter.
 * All three commands are gated by the base class's CanExecute through ObservesCanExecute.
 */
using System.Collections.ObjectModel;
using BadgerNotes.Data.Models.Dal;
using BadgerNotes.Helpers;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels
{
    public class MessageInboxPageViewModel : AppBaseViewModel
    {
        private readonly IMessageInboxService _messageInboxService;
        private readonly ILogService _logService;
        /// <summary>
        /// Set only in OnNavigatedToNewAsync and used by every service call here, so loading or
        /// opening a message before that navigation would use Guid.Empty.
        /// </summary>
        private Guid _selectedEntityId;
        private ObservableCollection<Message> _messageList;
        /// <summary>
        /// Cleared at the end of every LoadDataAsync call, whether the load returns normally or
        /// throws.
        /// </summary>
        private bool _isRefreshing;
        private bool _isInboxEmpty;

        public ObservableCollection<Message> MessageList
        {
            get => _messageList;
            set => SetProperty(ref _messageList, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public bool IsInboxEmpty
        {
            get => _isInboxEmpty;
            set => SetProperty(ref _isInboxEmpty, value);
        }

        public DelegateCommand BackCommand { get; }

        public DelegateCommand<Message> ViewMessageCommand { get; }

        public DelegateCommand RefreshCommand { get; }

        public MessageInboxPageViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService, IAuthService authService, IMessageInboxService messageInboxService, IAnalyticsLogger analyticsLogger) : base(baseServiceContainer, logService, authService, analyticsLogger)
        {
            _messageInboxService = messageInboxService;
            _logService = logService;

            BackCommand = new DelegateCommand(async () =>
            {
                await NavigateBackAsync();
            }).ObservesCanExecute(() => CanExecute);

            ViewMessageCommand = new DelegateCommand<Message>(async (Message msg) =>
            {
                await ViewMessageAsync(msg);
            }).ObservesCanExecute(() => CanExecute);

            RefreshCommand = new DelegateCommand(async () =>
            {
                await LoadDataAsync();
            }).ObservesCanExecute(() => CanExecute);
        }

        public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
        {
            // The caller must supply a Guid under this key, because the unboxing cast fails for a
            // missing or differently typed value.
            _selectedEntityId = (Guid)parameters["selectedEntityId"];

            // The load is awaited before the base handler runs, so the list is already populated
            // when base.OnNavigatedToNewAsync executes.
            await LoadDataAsync();
            await base.OnNavigatedToNewAsync(parameters);
        }

        public async Task LoadDataAsync()
        {
            try
            {
                // The result carries both Inbox and IsSuccess. The list is rebuilt from Inbox even
                // when IsSuccess is false, so a failed call still replaces the shown list before
                // the failure popup appears.
                var inboxResult = await _messageInboxService.GetMessageInbox(_selectedEntityId, GetCurrentCancellationToken(), true);
                
                // Replacing the whole collection raises one change notification for MessageList
                // through SetProperty instead of one per added item.
                MessageList = new ObservableCollection<Message>(inboxResult.Inbox);
                
                // For example, an inbox of 0 messages sets IsInboxEmpty to true and an inbox of 3
                // sets it to false.
                IsInboxEmpty = MessageList == null || MessageList.Count == 0 ? true : false;

                if (!inboxResult.IsSuccess)
                {
                    await PopupService.ShowInformationPopup(AppResources.MessageInboxFailure);
                }

                // Cleared here on the non-throwing path; the catch block clears it after an
                // exception.
                IsRefreshing = false;
            }
            catch (Exception ex)
            {
                // Reset before the popup is awaited, so the flag does not stay set while the user
                // reads the message.
                IsRefreshing = false;
                await PopupService.ShowInformationPopup(AppResources.MessageInboxFailure);

                // This is the last statement, so nothing after it depends on resuming on the
                // original context.
                await _logService.LogExceptionAsync(CompilerHelpers.GetCurrentMethod(), ex, false, null, false).ConfigureAwait(false);
            }
        }

        internal async Task ViewMessageAsync(Message message)
        {
            Busy = true;

                var parameters = new NavigationParameters
                {
                    { "selectedMessage", message },
                    { "useModalNavigation", true }
                };

                // The message is passed under "selectedMessage", the key MessagePageViewModel
                // reads, and the page opens modally.
                await Navigation.NavigateAsync("MessagePage", parameters);

                // Marking happens after NavigateAsync returns and only for unread messages, so
                // reopening an already read message makes no service calls.
                if (!message.IsRead)
                {
                    message.IsRead = true;
                    // Writing the same instance back to its own index raises a Replace
                    // notification on the collection, so listeners see the changed item. The
                    // message must be in MessageList, since IndexOf returns -1 otherwise.
                    MessageList[MessageList.IndexOf(message)] = message;

                    await _messageInboxService.MarkAsRead(_selectedEntityId, message, GetCurrentCancellationToken());
                    // Runs after MarkAsRead has completed, so the refresh follows the server-side
                    // change.
                    _messageInboxService.RefreshMessageCounter();
                }
            
            Busy = false;
        }

        internal async Task NavigateBackAsync()
        {
            // Busy brackets the modal back navigation and is cleared once GoBackAsync returns.
            Busy = true;

                var parameters = new NavigationParameters
                {
                    { "useModalNavigation", true },
                    { "animated", true }
                };

                await Navigation.GoBackAsync(parameters);
            
            Busy = false;
        }
    }
}
