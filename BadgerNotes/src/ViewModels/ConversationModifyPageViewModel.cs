/*
 * Loads one support conversation into a form editor and saves edits back to the conversation
 * service. Arriving with a "conversation" parameter stores the selected item and runs
 * LoadDataAsync, which fetches the SupportConversation and maps its DIGViewModel into the form
 * through MapDigToEForm. SaveChangesAsync reverses this: it checks the form and the network,
 * copies the form into the same model with MapEFormToDig, and sends it. On success it goes back
 * with a refresh flag. Loading must finish before saving, because saving writes into _model;
 * Destroy clears both stored objects.
 */
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Enums;
using BadgerNotes.Models.Conversation;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.PatientPortal.ServiceModels.SupportConversation;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Microsoft.Maui.Networking;
using Prism.Navigation;
using System;
using System.Threading.Tasks;

namespace BadgerNotes.ViewModels
{
    public class ConversationModifyPageViewModel : BaseDigEditorViewModel
    {
        private readonly IConversationService _conversationService;
        /// <summary>
        /// Fetched by LoadDataAsync and later sent whole by SaveChangesAsync; null until loading
        /// succeeds and after Destroy.
        /// </summary>
        private SupportConversation _model;
        /// <summary>
        /// The item passed in under "conversation"; it supplies Id, ConversationType, EditMode and
        /// the note timestamp for loading, and Id for saving.
        /// </summary>
        private ConversationItemModel _selectedConversation;

        public ConversationModifyPageViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService, IAuthService authService, IConversationService conversationService,
            ISnapshotRepository snapshotRepository, IAnalyticsLogger analyticsLogger)
            : base(baseServiceContainer, logService, authService, snapshotRepository, analyticsLogger)
        {
            _conversationService = conversationService;
            // Cancel goes back through InvokeAsync and is enabled only while CanExecute is true.
            CancelCommand = new Prism.Commands.DelegateCommand(async () =>
            {
                await InvokeAsync(async () => await NavigateBack());
            }).ObservesCanExecute(() => CanExecute);

            // Save is enabled only when the form has changes and CanExecute holds; observing both
            // properties re-checks this whenever either raises a change.
            SaveCommand = new Prism.Commands.DelegateCommand(async () => await SaveChangesAsync(), () => FormHasChanges && CanExecute)
                .ObservesProperty(() => FormHasChanges)
                .ObservesProperty(() => CanExecute);
        }

        public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
        {
            // The page loads only on a New navigation carrying the key; a missing key or any other
            // mode sets HasError and loads nothing.
            if (parameters.ContainsKey("conversation") && parameters.GetNavigationMode() == NavigationMode.New)
            {
                _selectedConversation = (ConversationItemModel)parameters["conversation"];
                await InvokeAsync(async () => await LoadDataAsync().ConfigureAwait(false));
            }
            else
            {
                HasError = true;
            }
            await base.OnNavigatedToNewAsync(parameters);
        }

        public override void Destroy()
        {
            _selectedConversation = null;
            _model = null;
            base.Destroy();
        }

        internal async Task SaveChangesAsync()
        {
            // An invalid form returns before Busy is set, so no state changes.
            if (!IsFormValid())
                return;

            Busy = true;

            // Cannot update data without up-to-date data, so check we are online.
            if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
            {
                await PopupService.ShowInformationPopup(AppResources.ConversationSaveOfflineWarning);
                // Busy is cleared before the early return so the page does not stay busy after the
                // offline popup.
                Busy = false;
                return;
            }

            // IsEditorVisible is raised here and again at the end, so the view re-reads it at both
            // points of the save.
            RaisePropertyChanged(nameof(IsEditorVisible));

            // Form values are written into the loaded model before the whole model is sent.
            MapEFormToDig(_model.DIGViewModel);

            // ConfigureAwait(false) lets the rest run off the UI thread, which is why navigation
            // and the popup below are marshalled with BeginInvokeOnMainThread.
            var response = await _conversationService.SetSupportConversation(_selectedConversation.Id, _model).ConfigureAwait(false);

            if (response)
            {
                // Cleared before leaving so the Save command disables at once.
                FormHasChanges = false;
                DeviceService.BeginInvokeOnMainThread(async () =>
                {

                    // "pageRefresh" is sent with an empty value; only its presence is passed back.
                    var goBackParams = new NavigationParameters
                    {
                        { "pageRefresh", string.Empty },
                        { "useModalNavigation", true }
                    };

                    await Navigation.GoBackAsync(goBackParams);
                });
            }
            else
            {
                DeviceService.BeginInvokeOnMainThread(async () =>
                {
                    await PopupService.ShowInformationPopup(AppResources.ConversationSaveErrorMessage);
                });
            }

            Busy = false;
            RaisePropertyChanged(nameof(IsEditorVisible));
        }

        internal async Task NavigateBack()
        {
            Busy = true;

            var navigationParameters = new NavigationParameters
                {
                    { "useModalNavigation", true }
                };

            await Navigation.GoBackAsync(navigationParameters);
            Busy = false;
        }
        internal async Task LoadDataAsync()
        {
            var cancellationToken = GetCurrentCancellationToken();

            // Edit, restricted edit and view modes pass the note creation timestamp, so a past
            // conversation opens as itself; every other mode requests the conversation without it.
            if (_selectedConversation.EditMode == DigEditMode.EditDig || _selectedConversation.EditMode == DigEditMode.RestrictedEditDig || _selectedConversation.EditMode == DigEditMode.ViewDig)
            {
                _model = await _conversationService.GetSupportConversationAsync(_selectedConversation.Id,
                (SupportConversationType)_selectedConversation.ConversationType, _selectedConversation.NoteCreatedOnLocalUrlSafe, cancellationToken).ConfigureAwait(false);
            }
            else
            {
                // Other modes pass null instead of the note timestamp.
                _model = await _conversationService.GetSupportConversationAsync(_selectedConversation.Id,
                (SupportConversationType)_selectedConversation.ConversationType, null, cancellationToken).ConfigureAwait(false);
            }



            // The conversation may have been deleted whilst the ViewModel was loading.
            if (_model != null && !cancellationToken.IsCancellationRequested)
            {
                Title = _model.Title;
                // Autosave entries are keyed by the record's id and the conversation type.
                DigAutoSaveEntityId = $"{_selectedConversation.Id}{_selectedConversation.ConversationType}";
                // The editor becomes read-only whenever the fetched model reports it cannot be
                // edited.
                IsDigReadonly = !_model.IsEditable;

                RaisePropertyChanged(nameof(Title));

                // The same token goes to the mapping, so a cancel can stop it too.
                await MapDigToEForm(_model.DIGViewModel, cancellationToken);
            }
            else
            {
                HasError = true;
            }

        }
    }
}
