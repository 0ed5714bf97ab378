/*
 * View model for a page that shows one registered friends-and-family user and lets the diary and
 * report access toggles be changed. On arrival it reads the user from the navigation parameters
 * and builds a single toggle item from the user's current flags. Saving compares that item with
 * the user and sends a grant or remove call for each role that changed. It then either goes back
 * with a "pageRefresh" parameter or shows a failure popup. The back command passes the same
 * refresh parameter once any change has reached the API.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BadgerNotes.Data.Enums;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Models.FriendsAndFamily;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.PatientPortal.ServiceModels.Membership;
using Priderel.PatientPortal.ServiceModels.Security;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Microsoft.Maui.Networking;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels.FriendsAndFamily;

public class ViewRegisteredUserPageViewModel : BaseDigEditorViewModel
{
    private readonly IMembershipService _membershipService;
    /// <summary>
    /// Set by any successful grant or remove call and by a fully successful save, and never reset.
    /// NavigateBack reads it to decide whether the previous page is asked to refresh.
    /// </summary>
    private bool _changesSavedToApi;
    private FriendsAndFamilyRegisteredUser _registeredUser;
    private bool _formIsLoaded;

    private string _careRecordName;
    private List<InviteAccess> _entityRoleFields;

    public FriendsAndFamilyRegisteredUser RegisteredUser
    {
        get => _registeredUser;
        set => SetProperty(ref _registeredUser, value);
    }

    public bool FormIsLoaded
    {
        get => _formIsLoaded;
        set
        {
            // IsContentVisible is computed from FormIsLoaded, so its change is raised here as
            // well.
            if (SetProperty(ref _formIsLoaded, value))
            {
                RaisePropertyChanged(nameof(IsContentVisible));
            }
        }
    }

    public string CareRecordName
    {
        get => _careRecordName;
        set => SetProperty(ref _careRecordName, value);
    }

    public List<InviteAccess> EntityRoleFields
    {
        get => _entityRoleFields;
        set => SetProperty(ref _entityRoleFields, value);
    }

    public DelegateCommand BackCommand { get; set; }


    public bool IsContentVisible => !HasError && !Busy && FormIsLoaded;


    public ViewRegisteredUserPageViewModel(
        IBaseServiceContainer baseServiceContainer,
        ILogService logService,
        IAuthService authService,
        ISnapshotRepository snapshotRepository,
        IMembershipService membershipService,
        IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer, logService, authService, snapshotRepository, analyticsLogger)
    {
        _membershipService = membershipService;
        BackCommand = new DelegateCommand(NavigateBack).ObservesCanExecute(() => CanExecute);
        SaveCommand = new DelegateCommand(async () =>
        {
            await InvokeAsync(async () =>
            {
                await SaveChangesAsync();
            });
        }).ObservesCanExecute(() => CanExecute);
        DigAutoSave = false;
    }


    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        // Without the user parameter the page goes straight to the error state and skips the base
        // call. FormIsLoaded then stays false and the content remains hidden.
        if (parameters.ContainsKey("selectedFriendsAndFamilyRegisteredUser"))
        {
            RegisteredUser = (FriendsAndFamilyRegisteredUser)parameters["selectedFriendsAndFamilyRegisteredUser"];
            Title = RegisteredUser.FullName;
            CareRecordName = RegisteredUser.EntityName;
            // CareRecordName must already be set, because the toggle title is formatted from it.
            SetupAccessToggles();
        }
        else
        {
            HasError = true;
            Busy = false;
            return;
        }

        await base.OnNavigatedToNewAsync(parameters);
        // Set only after the base navigation completes, so the content appears last.
        FormIsLoaded = true;
    }


    public override void Destroy()
    {
        RegisteredUser = null;
        base.Destroy();
    }


    internal void SetupAccessToggles()
    {
        // Always a one-item list, and the save logic reads only First(). The AutomationId is 0 on
        // the first call, when EntityRoleFields is still null. A later call over the existing
        // one-item list gives 1 + 1 = 2.
        var items = new List<InviteAccess>
        {
            new()
            {
                Title = string.Format(AppResources.FriendsInviteEnableAccessToFormatString, CareRecordName),
                HasDiaryAccess = RegisteredUser.HasDiaryAccess,
                HasReportsAccess = RegisteredUser.HasReportAccess,
                IsReportsToggleEnabled = true,
                AutomationId = EntityRoleFields != null ? EntityRoleFields.Count + 1 : 0
            }
        };

        EntityRoleFields = items;
    }


    internal async Task SaveChangesAsync()
    {
        // Busy is raised before the connectivity check. When offline, the early return clears it,
        // shows a warning, and sends nothing.
        Busy = true;
        if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            await PopupService.ShowInformationPopup(AppResources.FriendsInviteSubmitOfflineWarning, null);
            Busy = false;
            return;
        }

        // A failed call clears saveOk, but the other role is still processed. For example, if the
        // diary grant fails and the report removal succeeds, saveOk is false while
        // _changesSavedToApi is true, so a later back navigation still requests a refresh.
        var saveOk = true;

        // Only a role whose toggle differs from the user's stored flag is sent. If neither
        // differs, no calls are made and the save counts as successful.
        if (EntityRoleFields.First().HasDiaryAccess != RegisteredUser.HasDiaryAccess)
        {
            if (EntityRoleFields.First().HasDiaryAccess)
            {
                // A grant sends the user ID, entity ID and role ID, while a removal sends only the
                // user ID and role ID.
                if (await _membershipService.GrantAccessAsync(
                    new FriendsAndFamilyInvite
                        {
                            Id = RegisteredUser.Id,
                            EntityId = RegisteredUser.EntityId,
                            RoleId = PatientRoles.BabyDiaryFriendDiaryId
                        },
                    GetCurrentCancellationToken()).ConfigureAwait(false))
                {
                    _changesSavedToApi = true;
                }
                else
                {
                    saveOk = false;
                }
            }
            else
            {
                if (await _membershipService.RemoveAccessAsync(
                    new FriendsAndFamilyInvite
                        {
                            Id = RegisteredUser.Id, RoleId = PatientRoles.BabyDiaryFriendDiaryId
                        },
                    GetCurrentCancellationToken()).ConfigureAwait(false))
                {
                    _changesSavedToApi = true;
                }
                else
                {
                    saveOk = false;
                }
            }
        }

        // The report role follows the same compare, grant or remove pattern as the diary role.
        if (EntityRoleFields.First().HasReportsAccess != RegisteredUser.HasReportAccess)
        {
            if (EntityRoleFields.First().HasReportsAccess)
            {
                if (await _membershipService.GrantAccessAsync(
                    new FriendsAndFamilyInvite
                        {
                        Id = RegisteredUser.Id,
                            EntityId = RegisteredUser.EntityId,
                            RoleId = PatientRoles.BabyDiaryFriendReportId
                        },
                    GetCurrentCancellationToken()).ConfigureAwait(false))
                {
                    _changesSavedToApi = true;
                }
                else
                {
                    saveOk = false;
                }
            }
            else
            {
                if (await _membershipService.RemoveAccessAsync(
                    new FriendsAndFamilyInvite { Id = RegisteredUser.Id, RoleId = PatientRoles.BabyDiaryFriendReportId },
                    GetCurrentCancellationToken()).ConfigureAwait(false))
                {
                    _changesSavedToApi = true;
                }
                else
                {
                    saveOk = false;
                }
            }
        }

        if (saveOk)
        {
            // A successful save always marks changes as saved, even when no call was needed, so
            // the previous page is refreshed either way.
            _changesSavedToApi = true;
            FormHasChanges = false;
            var navigationParams = new NavigationParameters
            {
                { "pageRefresh", string.Empty }
            };
            
            // After the ConfigureAwait(false) calls this code may no longer be on the UI thread,
            // so navigation is posted to the main thread.
            DeviceService.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.GoBackAsync(navigationParams);
            });
        }
        else
        {
            // RegisteredUser's flags are never updated here, so saving again resends every toggle
            // that still differs, including ones that already succeeded.
            DeviceService.BeginInvokeOnMainThread(async () =>
            {
                await PopupService.ShowInformationPopup(AppResources.FriendsRoleChangeFailure, null);
            });
        }

        // Busy is cleared as soon as the navigation or popup is queued, not when it finishes.
        Busy = false;
        RaisePropertyChanged(nameof(IsEditorVisible));
    }


    internal void NavigateBack()
    {
        Busy = true;
        // Null parameters mean the previous page gets no refresh request when nothing reached the
        // API.
        var navParameters = _changesSavedToApi ? new NavigationParameters { { "pageRefresh", string.Empty } } : null;
        DeviceService.BeginInvokeOnMainThread(async () =>
        {
            await Navigation.GoBackAsync(navParameters);
        });
        // Navigation is only queued above, so Busy drops straight back to false.
        Busy = false;
    }
}
