/*
 * Loads the signed-in user on first navigation, builds a four-field form from it, and on save
 * copies the trimmed form values back onto that same cached User before sending it to the
 * membership service. _cachedUser is shared by every step: LoadDataAsync sets it, SetupEForm reads
 * it, MapEFormToUser and SaveChangesAsync write and send it, and Destroy clears it, so a save
 * relies on a load that returned a user. A successful update also moves the stored credentials to
 * the new e-mail and goes back modally.
 */
using Priderel.PatientPortal.ServiceModels.Log;
using Priderel.PatientPortal.ServiceModels.Log.Events;
using Priderel.PatientPortal.ServiceModels.Membership;
using Priderel.Shared.Mobile.Framework.CustomControls.EForms.Models;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Navigation;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BadgerNotes.ViewModels.Settings
{
    /// <summary>
    /// Edits the user's own details (name, e-mail, mobile) in a form; the notification choices
    /// are sent back as loaded.
    /// </summary>
    public class ProfilePageViewModel : BaseDigEditorViewModel
    {
        #region [Prop's]

        private readonly IMembershipService _membershipService;
        /// <summary>
        /// Null until a load returns a user, and null again after Destroy; the opt-in and consent
        /// flags sent on save come from this object unchanged.
        /// </summary>
        private User _cachedUser;

        #endregion

        #region [Ctr']

        public ProfilePageViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService, IAuthService authService, IMembershipService membershipService,
                                    ISnapshotRepository snapshotRepository, IAnalyticsLogger analyticsLogger)
                                    : base(baseServiceContainer, logService, authService, snapshotRepository, analyticsLogger)
        {
            _membershipService = membershipService;

            CancelCommand = new DelegateCommand(async () => await InvokeAsync(async () => await NavigateBackAsync())).ObservesCanExecute(() => CanExecute);
            // Save is enabled only with form changes and CanExecute; observing both properties
            // makes the command re-query whenever either raises a change.
            SaveCommand = new DelegateCommand(async () => await InvokeAsync(SaveChangesAsync), () => FormHasChanges && CanExecute).ObservesProperty(() => FormHasChanges).ObservesProperty(() => CanExecute);
            DigAutoSave = false;
        }
        #endregion

        #region [Prism Overloads]

        public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
        {
            // The load resumes with ConfigureAwait(false), possibly off the main thread, which is
            // why SetupEForm adds its fields through BeginInvokeOnMainThread.
            await InvokeAsync(async () => await LoadDataAsync().ConfigureAwait(false));
            await base.OnNavigatedToNewAsync(parameters);
        }

        public override void Destroy()
        {
            _cachedUser = null;
            base.Destroy();
        }

        #endregion

        #region [Public]

        internal async Task LoadDataAsync()
        {
            _cachedUser = await _membershipService.GetCurrentUserAsync(GetCurrentCancellationToken()).ConfigureAwait(false);

            // A null user means the details could not be loaded; the page shows the error state.
            if (_cachedUser != null)
            {
                await LogService.LogActivityAsync(ActivityType.ViewLoad, new ViewLoadedEvent(EventContext.EditProfileViewed)).ConfigureAwait(false);

                SetupEForm();
            }
            else
            {
                HasError = true;
            }
        }

        #endregion

        #region [Navigation]

        internal async Task NavigateBackAsync()
        {
            Busy = true;
            var navigationParams = new NavigationParameters
            {
                {KnownNavigationParameters.UseModalNavigation, true}
            };
            await Navigation.GoBackAsync(navigationParams);
            Busy = false;
        }

        internal async Task SaveChangesAsync()
        {
            Busy = true;

            // Checked before validation; each early return clears Busy itself because the reset at
            // the end is not reached.
            if (ConnectivityService.NetworkAccess != Microsoft.Maui.Networking.NetworkAccess.Internet)
            {
                await PopupService.ShowInformationPopup(AppResources.ProfileSaveOfflineWarning);
                Busy = false;
                return;
            }

            // A required field left empty is marked on the form and nothing is sent.
            if (!IsFormValid())
            {
                Busy = false;
                return;
            }

            RaisePropertyChanged(nameof(IsEditorVisible));

            // Must come before the update call, whose arguments are all read from _cachedUser.
            MapEFormToUser();

            // The form has no fields for the opt-in and consent flags, so they are sent back as
            // loaded.
            if (await _membershipService.UpdateCurrentUserAsync(_cachedUser.Forename, _cachedUser.Surname, _cachedUser.EmailAddress, _cachedUser.MobilePhone,
                 _cachedUser.MatNotesSmsOptIn, _cachedUser.MatNotesAppointmentReminderEmailOptIn, _cachedUser.MatNotesAppointmentReminderPushNotificationOptIn,
                 _cachedUser.MatNotesMaternityCarePushNotificationOptIn, _cachedUser.ConsentGivenToBeContacted)
                .ConfigureAwait(false))
            {
                // The e-mail is the user name the session is renewed with, so it follows the change.
                var credentials = await AuthService.GetCurrentUserCredentials().ConfigureAwait(false);
                credentials.Username = _cachedUser.EmailAddress;
                // Runs only after the server accepted the update, so a failed save leaves the
                // stored user name on the old e-mail.
                await AuthService.UpdateUserCredentialsAsync(credentials).ConfigureAwait(false);

                // Cleared before leaving, so Save is disabled while going back.
                FormHasChanges = false;
                // The navigation is queued on the main thread and not awaited, so Busy may be
                // cleared below before the page has gone back.
                DeviceService.BeginInvokeOnMainThread(async () =>
                {
                    var navigationParams = new NavigationParameters
                    {
                        {KnownNavigationParameters.UseModalNavigation, true}
                    };
                    await Navigation.GoBackAsync(navigationParams);
                });
            }
            else
            {
                // FormHasChanges stays true and the edits stay in the form, so Save can be pressed
                // again.
                DeviceService.BeginInvokeOnMainThread(async () =>
                    await PopupService.ShowInformationPopup(AppResources.UpdateBadgerNotesAccountFailed));
            }

            Busy = false;
            RaisePropertyChanged(nameof(IsEditorVisible));
        }
        #endregion

        #region [Private]

        /// <summary>
        /// Forename, surname and e-mail are required, and the e-mail has a warning message; the
        /// mobile number is not required.
        /// </summary>
        private void SetupEForm()
        {
            // FieldName of each field is the User property name, which MapEFormToUser relies on to
            // copy values back.
            var fields = new List<EFormFieldModel>
            {
                new(FieldType.Text, nameof(_cachedUser.Forename), _cachedUser.Forename, AppResources.Forename) { IsRequired = true, HasCellSeparator = true },
                new(FieldType.Text, nameof(_cachedUser.Surname), _cachedUser.Surname, AppResources.Surname) { IsRequired = true, HasCellSeparator = true },
                new(FieldType.Text, nameof(_cachedUser.EmailAddress), _cachedUser.EmailAddress, AppResources.Email)
                {
                    IsRequired = true,
                    WarningMessage = AppResources.InvalidEmail,
                    HasCellSeparator = true
                },
                new(FieldType.Text, nameof(_cachedUser.MobilePhone), _cachedUser.MobilePhone, AppResources.MobileNumber)
            };

            // FormHasChanges is cleared after the fields are added, so Save starts disabled.
            DeviceService.BeginInvokeOnMainThread(() =>
            {
                foreach (var field in fields)
                {
                    DigFields.Add(field);
                }

                FormHasChanges = false;
            });
        }

        private void MapEFormToUser()
        {
            // Finds the field by FieldName with First, which throws if none matches, reads Value
            // as a string (null if it is not one) and trims it: "  abc " is stored as "abc", and a
            // blank entry as an empty string.
            string Text(string fieldName) => (DigFields.First(field => field.FieldName == fieldName).Value as string)?.Trim();

            _cachedUser.Forename = Text(nameof(_cachedUser.Forename));
            _cachedUser.Surname = Text(nameof(_cachedUser.Surname));
            _cachedUser.EmailAddress = Text(nameof(_cachedUser.EmailAddress));
            _cachedUser.MobilePhone = Text(nameof(_cachedUser.MobilePhone));
        }
        #endregion
    }
}
