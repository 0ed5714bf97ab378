/*
 * Shows the signed-in user's contact consent and notification opt-ins as a generated checkbox form
 * and writes edits back through the membership service. On navigation, LoadDataAsync fetches the
 * current user into _cachedUser and, when one is returned, SetupEForm builds fields named after
 * that user's properties and adds them to DigFields on the main thread. SaveCommand runs
 * SaveChangesAsync. It needs Internet access, copies each checkbox value back onto _cachedUser by
 * matching field names, sends every value in one update call, and goes back modally only when that
 * call reports success. Loading must complete before saving, because both steps share _cachedUser.
 */
using Priderel.PatientPortal.ServiceModels.Log;
using Priderel.PatientPortal.ServiceModels.Log.Events;
using Priderel.Shared.Mobile.Framework.CustomControls.EForms.Models;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Priderel.PatientPortal.ServiceModels.Membership;
using BadgerNotes.Data.Repositories.Interfaces;

namespace BadgerNotes.ViewModels.Settings
{
    /// <summary>
    /// The base view model supplies DigFields, FormHasChanges, Busy, HasError and the navigation
    /// and popup services used below.
    /// </summary>
    public class NotificationModifyPageViewModel : BaseDigEditorViewModel
    {
        #region [Prop's]

        private readonly IMembershipService _membershipService;
        /// <summary>
        /// Holds the user returned by LoadDataAsync. SetupEForm reads its starting values,
        /// MapEFormToUser overwrites its opt-in flags before the update, and Destroy releases it.
        /// </summary>
        private User _cachedUser;

        #endregion

        #region [Ctr']

        public NotificationModifyPageViewModel(IBaseServiceContainer baseServiceContainer, ILogService logService, IAuthService authService, IMembershipService membershipService, 
                                                ISnapshotRepository snapshotRepository, IAnalyticsLogger analyticsLogger)
                                                : base(baseServiceContainer, logService, authService, snapshotRepository, analyticsLogger)
        {
            _membershipService = membershipService;

            CancelCommand = new DelegateCommand(async () => await InvokeAsync(async () => await NavigateBackAsync())).ObservesCanExecute(() => CanExecute);
            // Save is enabled only while the form has unsaved changes and the base CanExecute is
            // true. Observing both properties makes the button re-check whenever either one
            // changes.
            SaveCommand = new DelegateCommand(async () => await SaveChangesAsync(), () => FormHasChanges && CanExecute).ObservesProperty(() => FormHasChanges).ObservesProperty(() => CanExecute);
            DigAutoSave = false;
        }
        #endregion

        #region [Prism Overloads]

        public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
        {
            // The user is loaded before the base handler runs. Because of ConfigureAwait(false),
            // the load may continue off the UI thread, which is why SetupEForm moves its list
            // changes onto the main thread.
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
            var user = await _membershipService.GetCurrentUserAsync(GetCurrentCancellationToken()).ConfigureAwait(false);
            _cachedUser = user;

            // A null user skips both the view-load log and the form, so DigFields stays empty and
            // HasError is raised instead.
            if (_cachedUser != null)
            {
                await LogService.LogActivityAsync(ActivityType.ViewLoad, new ViewLoadedEvent(EventContext.NotificationSettingViewed)).ConfigureAwait(false);
                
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
            // Busy brackets the modal back navigation that Cancel triggers.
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

            // The offline check runs before anything is mapped. Without Internet access the user
            // only sees a popup, and _cachedUser keeps its loaded values.
            if (ConnectivityService.NetworkAccess != Microsoft.Maui.Networking.NetworkAccess.Internet)
            {
                await PopupService.ShowInformationPopup(AppResources.ProfileSaveOfflineWarning);
                Busy = false;
                return;
            }

            // Raised both before and after the save so that bindings on IsEditorVisible re-read it
            // around the update.
            RaisePropertyChanged(nameof(IsEditorVisible));
            await AuthService.GetCurrentUserCredentials().ConfigureAwait(false);

            // The form values must be on _cachedUser before the update, because the call sends
            // every argument from that object. Name, email and phone go out unchanged from the
            // load.
            MapEFormToUser();

            if (await _membershipService.UpdateCurrentUserAsync(_cachedUser.Forename, _cachedUser.Surname, _cachedUser.EmailAddress, _cachedUser.MobilePhone,
                 _cachedUser.MatNotesSmsOptIn, _cachedUser.MatNotesAppointmentReminderEmailOptIn, _cachedUser.MatNotesAppointmentReminderPushNotificationOptIn,
                 _cachedUser.MatNotesMaternityCarePushNotificationOptIn, _cachedUser.ConsentGivenToBeContacted)
                .ConfigureAwait(false))
            {
                // FormHasChanges is cleared first so Save is disabled once the save has succeeded.
                // Navigation is dispatched to the main thread because this method may be running
                // on a background thread after the awaits above.
                FormHasChanges = false;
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
                // On failure the page stays open. Both the form and _cachedUser keep the user's
                // edits, so Save can be retried.
                DeviceService.BeginInvokeOnMainThread(async () =>
                    await PopupService.ShowInformationPopup(AppResources.ModifyNotificationSaveError));
            }

            Busy = false;
            RaisePropertyChanged(nameof(IsEditorVisible));
        }
        #endregion

        #region [Private]

        private void SetupEForm()
        {
            // Each call generates new group ids. The consent checkbox belongs to the contacts
            // group and the four opt-in checkboxes to the notifications group. Field names come
            // from nameof on the User properties, which is what MapEFormToUser matches on.
            var headerGroupId = Guid.NewGuid().ToString();
            var headerGroupName = "_contacts";
            var notificationGroupId = Guid.NewGuid().ToString();
            var notificationGroupName = "_notifications";
            
            // The SMS checkbox is visible only when the user is already opted in to SMS, so this
            // form can switch SMS off but never on. The email checkbox above it draws a cell
            // separator only in that case, since otherwise it is the last visible item in its
            // group. The 20-high spacers pad above the notifications header and at the end.
            var fields = new List<EFormFieldModel>
                    {
                        new(FieldType.SectionHeader, headerGroupName, AppResources.NotificationGroupContact, null),
                        new(FieldType.Checkbox, nameof(_cachedUser.ConsentGivenToBeContacted), _cachedUser.ConsentGivenToBeContacted, string.Empty)
                        {
                            AutomationId = $"{nameof(_cachedUser.ConsentGivenToBeContacted)}Field",
                            GuidanceText = AppResources.NotificationGroupContactConsentGuidanceText,
                            HasCellSeparator = false,
                            GroupId = headerGroupId,
                            GroupName = headerGroupName
                        },

                        new(FieldType.Spacer, string.Empty, null){RequestedHeight = 20},
                        new(FieldType.SectionHeader, headerGroupName, AppResources.NotificationGroupNotifications, AppResources.NotificationGroupNotificationsSubHeader){HasCellSeparator = true},
                        new(FieldType.Checkbox, nameof(_cachedUser.MatNotesMaternityCarePushNotificationOptIn), _cachedUser.MatNotesMaternityCarePushNotificationOptIn, string.Empty)
                        {
                            AutomationId = $"{nameof(_cachedUser.MatNotesMaternityCarePushNotificationOptIn)}Field",
                            GuidanceText = AppResources.NotificationGroupNotMatCareOptinGuidanceText,
                            HasCellSeparator = true,
                            GroupId = notificationGroupId,
                            GroupName = notificationGroupName
                        },
                        new(FieldType.Checkbox, nameof(_cachedUser.MatNotesAppointmentReminderPushNotificationOptIn), _cachedUser.MatNotesAppointmentReminderPushNotificationOptIn)
                        {
                            AutomationId = $"{nameof(_cachedUser.MatNotesAppointmentReminderPushNotificationOptIn)}Field",
                            GuidanceText = AppResources.NotificationGroupNotApptOptinGuidanceText,
                            HasCellSeparator = true,
                            GroupId = notificationGroupId,
                            GroupName = notificationGroupName
                        },

                        new(FieldType.Checkbox, nameof(_cachedUser.MatNotesAppointmentReminderEmailOptIn), _cachedUser.MatNotesAppointmentReminderEmailOptIn)
                        {
                            AutomationId = $"{nameof(_cachedUser.MatNotesAppointmentReminderEmailOptIn)}Field",
                            GuidanceText = AppResources.NotificationGroupNotApptEmailOptinGuidanceText,
                            HasCellSeparator = _cachedUser.MatNotesSmsOptIn,
                            GroupId = notificationGroupId,
                            GroupName = notificationGroupName
                        },
                        new(FieldType.Checkbox, nameof(_cachedUser.MatNotesSmsOptIn), _cachedUser.MatNotesSmsOptIn)
                        {
                            AutomationId = $"{nameof(_cachedUser.MatNotesSmsOptIn)}Field",
                            GuidanceText = AppResources.NotificationGroupNotMatCareSmsOptinGuidanceText,
                            HasCellSeparator = false,
                            GroupId = notificationGroupId,
                            GroupName = notificationGroupName,
                            IsVisible = _cachedUser.MatNotesSmsOptIn
                        },
                        new(FieldType.Spacer, string.Empty, null){RequestedHeight = 20},
                    };

            // FormHasChanges is reset after the fields are added, so freshly loaded values do not
            // count as an edit and Save starts disabled.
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
            // Each lookup uses First, so all five field names must exist in DigFields. Each Value
            // is cast to bool, so every checkbox must hold a bool. A hidden SMS field is still
            // read and keeps its loaded value.
            var consentGivenToBeContacted = DigFields.First(field => field.FieldName == nameof(_cachedUser.ConsentGivenToBeContacted));
            _cachedUser.ConsentGivenToBeContacted = (bool)consentGivenToBeContacted.Value;

            var mmcNotificationOptIn = DigFields.First(field => field.FieldName == nameof(_cachedUser.MatNotesMaternityCarePushNotificationOptIn));
            _cachedUser.MatNotesMaternityCarePushNotificationOptIn = (bool)mmcNotificationOptIn.Value;

            var apptPushNotificationOptIn = DigFields.First(field => field.FieldName == nameof(_cachedUser.MatNotesAppointmentReminderPushNotificationOptIn));
            _cachedUser.MatNotesAppointmentReminderPushNotificationOptIn = (bool)apptPushNotificationOptIn.Value;

            var apptEmailNotificationOptIn = DigFields.First(field => field.FieldName == nameof(_cachedUser.MatNotesAppointmentReminderEmailOptIn));
            _cachedUser.MatNotesAppointmentReminderEmailOptIn = (bool)apptEmailNotificationOptIn.Value;

            var smsNotificationOptIn = DigFields.First(field => field.FieldName == nameof(_cachedUser.MatNotesSmsOptIn));
            _cachedUser.MatNotesSmsOptIn = (bool)smsNotificationOptIn.Value;
        }
        #endregion
    }
}
