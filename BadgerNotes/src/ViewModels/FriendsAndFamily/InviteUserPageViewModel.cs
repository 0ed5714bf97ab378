using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Models.FriendsAndFamily;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using BadgerNotes.ViewModels.BaseViewModels;
using Priderel.PatientPortal.ServiceModels.FriendsAndFamily;
using Priderel.PatientPortal.ServiceModels.Membership;
using Priderel.PatientPortal.ServiceModels.Security;
using Priderel.Shared.Mobile.Framework.CustomControls.EForms.Models;
using Priderel.Shared.Mobile.Framework.Logging;
using Priderel.Shared.Mobile.Framework.Mvvm;
using Microsoft.Maui.Networking;
using Prism.Commands;
using Prism.Navigation;

namespace BadgerNotes.ViewModels.FriendsAndFamily;

/// <summary>
/// Invites a friend or family member: their details in a form, and for each baby diary the
/// parent holds, a diary and a reports switch. An invite goes only with an e-mail, a security
/// phrase and some access chosen.
/// </summary>
public class InviteUserPageViewModel : BaseDigEditorViewModel
{
    private readonly IMembershipService _membershipService;
    private bool _formIsLoaded;
    private List<InviteAccess> _entityRoleFields;

    /// <summary>
    /// Set once the form and the access rows are filled in.
    /// </summary>
    public bool FormIsLoaded
    {
        get => _formIsLoaded;
        set => SetProperty(ref _formIsLoaded, value);
    }

    public List<InviteAccess> EntityRoleFields
    {
        get => _entityRoleFields;
        set => SetProperty(ref _entityRoleFields, value);
    }


    public InviteUserPageViewModel(
        IBaseServiceContainer baseServiceContainer,
        ILogService logService,
        IAuthService authService,
        ISnapshotRepository snapshotRepository,
        IMembershipService membershipService,
        IAnalyticsLogger analyticsLogger)
        : base(baseServiceContainer, logService, authService, snapshotRepository, analyticsLogger)
    {
        _membershipService = membershipService;
        CancelCommand = new DelegateCommand(async () => await InvokeAsync(NavigateBackAsync)).ObservesCanExecute(() => CanExecute);
        SaveCommand = new DelegateCommand(async () => await InvokeAsync(SendInviteAsync)).ObservesCanExecute(() => CanExecute);
        // The invite reaches the server only through SaveCommand, never by auto-save.
        DigAutoSave = false;
    }


    public override async Task OnNavigatedToNewAsync(INavigationParameters parameters)
    {
        await InvokeAsync(async () => await LoadDataAsync().ConfigureAwait(false));
        await base.OnNavigatedToNewAsync(parameters);
    }


    public override void Destroy()
    {
        EntityRoleFields = null;
        base.Destroy();
    }


    /// <summary>
    /// One access row for each baby diary the user is the parent of (the only records the
    /// server lets a parent share), every switch off.
    /// </summary>
    internal async Task LoadDataAsync()
    {
        var roles = await _membershipService.GetVisibleOfflineUserRolesAsync().ConfigureAwait(false);
        EntityRoleFields = roles
            .Where(role => role.RoleId == PatientRoles.BabyDiaryParentId)
            .Select((role, index) => new InviteAccess
            {
                Title = string.Format(AppResources.FriendsInviteEnableAccessToFormatString, role.EntityName),
                EntityId = role.EntityId,
                IsReportsToggleEnabled = true,
                AutomationId = index
            })
            .ToList();

        // FieldName of each field is the invitation's property name, which FieldValue reads back.
        var fields = new List<EFormFieldModel>
        {
            new(FieldType.Text, nameof(FriendsAndFamilyInvitationDetails.Forename), string.Empty, AppResources.Forename) { HasCellSeparator = true },
            new(FieldType.Text, nameof(FriendsAndFamilyInvitationDetails.Surname), string.Empty, AppResources.Surname) { HasCellSeparator = true },
            new(FieldType.Text, nameof(FriendsAndFamilyInvitationDetails.EmailAddress), string.Empty, AppResources.Email)
            {
                IsRequired = true,
                WarningMessage = AppResources.InvalidEmail,
                HasCellSeparator = true
            },
            new(FieldType.Text, nameof(FriendsAndFamilyInvitationDetails.MobileNumber), string.Empty, AppResources.MobileNumber) { HasCellSeparator = true },
            new(FieldType.Text, nameof(FriendsAndFamilyInvitationDetails.ActivationPhrase), string.Empty, AppResources.FriendsInviteActivationPhrase)
            {
                IsRequired = true,
                WarningMessage = string.Format(AppResources.DigFieldInvalidWarning, AppResources.FriendsInviteActivationPhrase)
            }
        };

        // DigFields is bound to the form, so it is filled on the main thread.
        DeviceService.BeginInvokeOnMainThread(() =>
        {
            foreach (var field in fields)
            {
                DigFields.Add(field);
            }

            FormHasChanges = false;
            FormIsLoaded = true;
        });
    }


    internal async Task SendInviteAsync()
    {
        Busy = true;
        RaisePropertyChanged(nameof(IsEditorVisible));

        if (ConnectivityService.NetworkAccess != NetworkAccess.Internet)
        {
            await PopupService.ShowInformationPopup(AppResources.FriendsInviteSubmitOfflineWarning);
            Busy = false;
            RaisePropertyChanged(nameof(IsEditorVisible));
            return;
        }

        // Each switch that is on gives its role on its record.
        var entityRoles = EntityRoleFields
            .SelectMany(access => new[]
            {
                access.HasDiaryAccess ? new EntityRoleSimple(access.EntityId, PatientRoles.BabyDiaryFriendDiaryId) : null,
                access.HasReportsAccess ? new EntityRoleSimple(access.EntityId, PatientRoles.BabyDiaryFriendReportId) : null
            })
            .Where(role => role != null)
            .ToList();

        // An empty e-mail or security phrase is marked on the form; no access chosen is told in a
        // popup. Neither sends anything.
        if (!IsFormValid())
        {
            Busy = false;
            RaisePropertyChanged(nameof(IsEditorVisible));
            return;
        }

        if (!entityRoles.Any())
        {
            await PopupService.ShowInformationPopup(AppResources.FriendsInviteNoAccessWarning);
            Busy = false;
            RaisePropertyChanged(nameof(IsEditorVisible));
            return;
        }

        var invite = new FriendsAndFamilyInvitationDetails(
            FieldValue(nameof(FriendsAndFamilyInvitationDetails.Forename)),
            FieldValue(nameof(FriendsAndFamilyInvitationDetails.Surname)),
            FieldValue(nameof(FriendsAndFamilyInvitationDetails.EmailAddress)),
            FieldValue(nameof(FriendsAndFamilyInvitationDetails.MobileNumber)),
            FieldValue(nameof(FriendsAndFamilyInvitationDetails.ActivationPhrase)),
            entityRoles);

        if (await _membershipService.InviteFriendsAndFamilyAsync(invite, GetCurrentCancellationToken()).ConfigureAwait(false))
        {
            FormHasChanges = false;
            // The friends and family page reloads its lists when "pageRefresh" comes back.
            var navigationParams = new NavigationParameters
            {
                { "pageRefresh", string.Empty }
            };
            DeviceService.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.GoBackAsync(navigationParams);
            });
        }
        else
        {
            DeviceService.BeginInvokeOnMainThread(async () =>
            {
                await PopupService.ShowInformationPopup(AppResources.FriendsInviteError);
            });
        }

        Busy = false;
        RaisePropertyChanged(nameof(IsEditorVisible));
    }


    internal async Task NavigateBackAsync()
    {
        Busy = true;
        await Navigation.GoBackAsync();
        Busy = false;
    }


    /// <summary>
    /// The trimmed text of the form's field of that name.
    /// </summary>
    private string FieldValue(string fieldName) =>
        (DigFields.First(field => field.FieldName == fieldName).Value as string)?.Trim() ?? string.Empty;
}
