/*
 * On arrival, reads the care record id and loads that record's registration details from the
 * mother registration service. When the details carry a form model, the base editor maps it into
 * an editable form, with autosave keyed by the same id. Save checks the form, requires internet,
 * maps the form back into the same loaded object and sends it. On success it goes back modally
 * with pageRefresh. Busy and a raise of IsEditorVisible bracket both the load and the save, and
 * HasError marks a missing id or missing data.
 */
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.PatientPortal.ServiceModels.MotherRegistrationDetailsDataItemGroup;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Microsoft.Maui.Networking;
using Prism.Navigation;
using System;
using System.Threading.Tasks;

namespace BadgerNotes.ViewModels
{
    /// <summary>
    /// The pre-booking questionnaire: the mother's registration details loaded into an editable
    /// form and saved back while the device has internet access, then the modal page closes and
    /// the care plan loads again.
    /// </summary>
    public class PreBookingModifyPageViewModel : BaseDigEditorViewModel
    {
        private readonly IMotherRegistrationService _motherRegistrationService;
        /// <summary>
        /// The loaded response. Save maps the form back into this object and sends the whole object
        /// to the service.
        /// </summary>
        private MotherRegistrationDetailsResponseModel _model;
        /// <summary>
        /// Set from selectedEntityId on arrival, then used for the load, the autosave key and the
        /// update.
        /// </summary>
        private Guid _entityId;

        public PreBookingModifyPageViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService, IAuthService authService, IMotherRegistrationService motherRegistrationService,
            ISnapshotRepository snapshotRepository, IAnalyticsLogger analyticsLogger)
            : base(baseServiceContainer, logService, authService, snapshotRepository, analyticsLogger)
        {
            _motherRegistrationService = motherRegistrationService;
            CancelCommand = new Prism.Commands.DelegateCommand(async () =>
            {
                await InvokeAsync(async () => await NavigateBack());
            }).ObservesCanExecute(() => CanExecute);

            // Save is enabled only while the form has changes and CanExecute is true. Both
            // properties are observed, so the button re-evaluates when either one changes.
            SaveCommand = new Prism.Commands.DelegateCommand(async () => await InvokeAsync(SaveChangesAsync), () => FormHasChanges && CanExecute)
                .ObservesProperty(() => FormHasChanges)
                .ObservesProperty(() => CanExecute);
        }

        public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
        {
            Title = AppResources.PreBookingQuestionnaireTitle;

            // Without selectedEntityId nothing loads and the page shows its error state. The base
            // arrival logic still runs afterwards.
            if (parameters.ContainsKey("selectedEntityId"))
            {
                _entityId = (Guid)parameters["selectedEntityId"];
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
            _model = null;
            base.Destroy();
        }

        internal async Task LoadDataAsync()
        {
            Busy = true;
            // The same token also gates the mapping below, so a load cancelled mid-way leaves the
            // form unmapped and sets HasError.
            var cancellationToken = GetCurrentCancellationToken();

            _model = await _motherRegistrationService.GetMotherRegistrationDetailsAsync(_entityId, cancellationToken).ConfigureAwait(false);

            // A null response, container or form model, or a cancelled load, all end in the error
            // state.
            if (_model?.Container?.DIGViewModel != null && !cancellationToken.IsCancellationRequested)
            {
                // Drafts are kept per care record.
                DigAutoSaveEntityId = _entityId.ToString();
                // A questionnaire already sent is shown read-only in the same form.
                IsDigReadonly = _model.Container.DigIsReadOnly;
                await MapDigToEForm(_model.Container.DIGViewModel, cancellationToken);
            }
            else
            {
                HasError = true;
            }

            // IsEditorVisible is raised by hand after Busy is cleared, so its binding is re-read
            // with the final state.
            Busy = false;
            RaisePropertyChanged(nameof(IsEditorVisible));
        }

        internal async Task SaveChangesAsync()
        {
            // An invalid form stops the save before the connectivity check and before Busy is set.
            if (!IsFormValid())
                return;

            // Cannot update data without up-to-date data, so check we are online.
            if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
            {
                await PopupService.ShowInformationPopup(AppResources.GeneralOfflineWarning);
                return;
            }

            Busy = true;
            RaisePropertyChanged(nameof(IsEditorVisible));

            // Copies the form values into the registration details before they are sent.
            MapEFormToDig(_model.Container.DIGViewModel);

            // The update reports success as a bool. On false, the form keeps its changes and the
            // page stays open behind an error popup.
            if (await _motherRegistrationService.UpdateMotherRegistrationDetailsAsync(_entityId, _model).ConfigureAwait(false))
            {
                // Cleared before leaving, which also disables the save command through its
                // observed property.
                FormHasChanges = false;
                // pageRefresh is passed with an empty string as its value; the page behind is told
                // to reload.
                var goBackParams = new NavigationParameters
                {
                    { "pageRefresh", string.Empty },
                    { "useModalNavigation", true }
                };
                await Navigation.GoBackAsync(goBackParams);
            }
            else
            {
                await PopupService.ShowInformationPopup(AppResources.PreBookingSaveError);
            }

            Busy = false;
            RaisePropertyChanged(nameof(IsEditorVisible));
        }

        internal async Task NavigateBack()
        {
            Busy = true;
            // Cancel goes back modally without saving and without pageRefresh.
            await Navigation.GoBackAsync(new NavigationParameters { { "useModalNavigation", true } });
            Busy = false;
        }
    }
}
