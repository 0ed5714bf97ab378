/*
 * Keeps the user's care-record roles in a local store and answers questions about them, and also
 * wraps account and friends-and-family server calls. UpdateUserRolesAsync fetches roles from the
 * server and replaces the stored set. Most other role queries read only that stored copy through
 * GetAllOfflineUserRolesAsync, which maps rows into an EntityRolesList, so their answers are as
 * fresh as the last successful refresh. The "UpdateAnd…" methods run that refresh first. The auth
 * service is used to change the selected entity, and the connectivity check guards the
 * friends-and-family and visibility calls, which return null or false when offline.
 */
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Models.Http;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Core.Interfaces;
using Priderel.PatientPortal.ServiceModels.ApiResponses;
using Priderel.PatientPortal.ServiceModels.CareRecord.ManageCareRecords;
using Priderel.PatientPortal.ServiceModels.FriendsAndFamily;
using Priderel.PatientPortal.ServiceModels.Membership;
using Microsoft.Maui.Networking;
using System;

namespace BadgerNotes.Services.Core;

public class MembershipService : IMembershipService
{
    private readonly IHttpService _httpService;
    private readonly IMobileUserRepository _mobileUserRepository;
    private readonly IAuthService _authService;
    private readonly IConnectivity _connectivity;

    public MembershipService(
        IHttpService httpService,
        IAuthService authService,
        IMobileUserRepository mobileUserRepository,
        IConnectivity connectivity)
    {
        _httpService = httpService;
        _authService = authService;
        _mobileUserRepository = mobileUserRepository;
        _connectivity = connectivity;
    }

    /// <inheritdoc />
    public async Task<EntityRolesList> UpdateAndGetVisibleUserRolesAsync(CancellationToken cancellationToken)
    {
        // If the refresh fails or is cancelled it returns quietly, so this still answers from the
        // previously stored roles.
        await UpdateUserRolesAsync(cancellationToken);
        return await GetVisibleOfflineUserRolesAsync();
    }

    /// <inheritdoc />
    public async Task<EntityRolesList> UpdateAndGetUserRolesAsync(CancellationToken cancellationToken)
    {
        await UpdateUserRolesAsync(cancellationToken);
        return await GetAllOfflineUserRolesAsync();
    }

    /// <inheritdoc />
    public async Task<EntityRole?> SelectMostRecentVisibleEntity()
    {
        var userRoles = await GetVisibleOfflineUserRolesAsync();

        // GetMostRecentVisibleEntityRole is only reached with at least one visible role. When
        // there are none, null is returned and the current selection is left unchanged.
        if (userRoles.Any())
        {
            var selectedEntityRole = userRoles.GetMostRecentVisibleEntityRole();
            await _authService.ChangeSelectedEntity(selectedEntityRole.EntityId).ConfigureAwait(false);
            return selectedEntityRole;
        }

        return null;
    }

    /// <inheritdoc />
    public async Task<CareRecordModel> GetSelectedCareRecord()
    {
        var stored = await GetVisibleOfflineUserRolesAsync().ConfigureAwait(false);

        // Cards are built in Ordinal order, so if several roles are flagged selected the one with
        // the lowest Ordinal is returned. With no visible roles or no selected one the result is
        // null.
        var careRecords = stored
            .OrderBy(role => role.Ordinal)
            .Select(role => new CareRecordModel(role))
            .ToList();

        CareRecordModel? currentCareRecord = null;

        if (stored.Any())
        {
            currentCareRecord = careRecords
                .Where(entity => entity.IsSelected)
                .FirstOrDefault();
        }

        return currentCareRecord;
    }

    /// <inheritdoc />
    public async Task<User?> GetCurrentUserAsync(CancellationToken cancellationToken)
    {
        var url = "api/MembershipApi/GetCurrentUser";
        // The empty dictionary is posted as the body; a failed response gives null rather than an
        // exception.
        var userResult = await _httpService.Post<User>(url, new Dictionary<string, string>(), cancellationToken).ConfigureAwait(false);
        return userResult.Success ? userResult.Value : null;
    }

    /// <inheritdoc />
    public async Task<bool> UpdateCurrentUserAsync(string forename, string surname, string email, string mobileNumber,
        bool matNotesSmsOptIn, bool matNotesEmailAppointmentReminderOptIn,
        bool matNotesPushAppointmentReminderOptIn, bool matNotesMaternityCarePushOptIn, bool consentedToBeContacted)
    {
        // Booleans go over the wire as bool.ToString() text, "True" or "False", under the server's
        // field names.
        var data = new Dictionary<string, string>()
        {
            { "Forename", forename },
            { "Surname", surname },
            { "MobilePhone", mobileNumber },
            { "EmailAddress", email },
            { "MatNotesSmsOptIn", matNotesSmsOptIn.ToString() },
            { "MatNotesAppointmentReminderEmailOptIn", matNotesEmailAppointmentReminderOptIn.ToString() },
            { "MatNotesAppointmentReminderPushNotificationOptIn", matNotesPushAppointmentReminderOptIn.ToString() },
            { "MatNotesMaternityCarePushNotificationOptIn", matNotesMaternityCarePushOptIn.ToString() },
            { "MatNotesMotherConsentedToBeContacted", consentedToBeContacted.ToString() }
        };

        // CancellationToken.None makes this call uncancellable, and only the Success flag is
        // reported, not the bool value in the response.
        var updateResult = await _httpService.Post<bool>("api/MembershipApi/UpdateCurrentUser", data, CancellationToken.None).ConfigureAwait(false);
        return updateResult.Success;
    }

    /// <inheritdoc />
    public async Task<bool> ChangeCurrentPasswordAsync(string currentPassword, string newPassword)
    {
        // ConfirmPassword is filled from newPassword, so the confirmation the server checks always
        // matches.
        var data = new Dictionary<string, string>()
        {
            { "CurrentPassword", currentPassword },
            { "NewPassword", newPassword },
            { "ConfirmPassword", newPassword }
        };

        var updateResult = await _httpService.Post<bool>("api/MembershipApi/ChangeCurrentPassword", data, CancellationToken.None).ConfigureAwait(false);
        return updateResult.Success;
    }

    /// <inheritdoc />
    public async Task<CareRecordType> GetRoleEntityTypeAsync(Guid entityId)
    {
        var userRole = await _mobileUserRepository.GetUserRoleForEntityIdAsync(entityId).ConfigureAwait(false);

        // When the entity has a stored role, the baby-diary flag alone picks between the two
        // record types.
        if (userRole != null)
        {
            return userRole.IsBabyDiary ? CareRecordType.BabyDiary : CareRecordType.MaternityNotes;
        }

        // No role for this entity gives Error if other roles are stored and NoCareRecords if the
        // store is empty. For example, an unknown id with three stored roles yields Error.
        var storedRoles = await GetAllOfflineUserRolesAsync();
        return storedRoles.Any() ? CareRecordType.Error : CareRecordType.NoCareRecords;
    }

    /// <inheritdoc />
    public async Task<bool> IsOpenPregnancy(Guid entityId)
    {
        var userRole = await _mobileUserRepository.GetUserRoleForEntityIdAsync(entityId).ConfigureAwait(false);
        // Missing roles, baby-diary roles and closed pregnancies all give false.
        return userRole != null && !userRole.IsBabyDiary && userRole.IsOpen;
    }

    /// <inheritdoc />
    public List<CareRecordModel> GetCareRecords(EntityRolesList entityRoles)
    {
        // Sorting before grouping makes First() the lowest-Ordinal role of each entity, and groups
        // keep first-appearance order. Example: (Ordinal 2, A), (1, B), (3, A) sorts to B, A, A
        // and gives cards B then A, with A built from Ordinal 2. Hidden roles are not filtered out
        // here.
        return entityRoles
            .OrderBy(entityRole => entityRole.Ordinal)
            .GroupBy(entityRole => entityRole.EntityId)
            .Select(entityRole => new CareRecordModel(entityRole.First()))
            .ToList();
    }

    /// <inheritdoc />
    public async Task<EntityRolesList> GetAllOfflineUserRolesAsync()
    {
        // Reads only the local store; no network call is made.
        var stored = await _mobileUserRepository.GetAllUserRoles();
        return MapStoredUserRolesToServiceModel(stored);
    }

    /// <inheritdoc />
    public async Task<EntityRolesList> GetVisibleOfflineUserRolesAsync()
    {
        var roles = await GetAllOfflineUserRolesAsync();
        return roles.VisibleEntityRoles;
    }

    /// <inheritdoc />
    public async Task<bool> HasOpenRecords()
    {
        var activeUserRoles = await GetVisibleOfflineUserRolesAsync();
        // True when at least one visible role is open.
        return activeUserRoles.Any() && activeUserRoles.Where(record => record.IsOpen).Any();
    }

    /// <inheritdoc />
    public async Task<string> GetRoleNavigationRouteAsync(Guid selectedEntityId)
    {
        var allRoles = await GetAllOfflineUserRolesAsync();

        string page;

        // Three outcomes. No stored roles clears the selection and shows the no-data page with a
        // message. Some visible roles lead to the main tabs or the no-selection page. Roles that
        // exist but are all hidden clear the selection and show the no-data page without a
        // message.
        if (!allRoles.Any())
        {
            // EscapeDataString keeps spaces or '&' in the resource text from breaking the query
            // string.
            page = $"NoDataPage?noDataMessage={Uri.EscapeDataString(AppResources.NoDataCareRecords)}";
            await _authService.ChangeSelectedEntity(Guid.Empty);
        }
        else if (allRoles.VisibleEntityRoles.Any())
        {
            // Openness is checked across all roles, hidden ones included. So a selected id with
            // only a hidden open record still routes to MainTabsPage.
            var hasOpen = allRoles.Where(record => record.IsOpen).Any();

            if (selectedEntityId == Guid.Empty || !hasOpen)
            {
                page = "NoSelectedCareRecordPage";
            }
            else
            {
                page = "MainTabsPage";
            }
        }
        else
        {
            await _authService.ChangeSelectedEntity(Guid.Empty);
            page = "NoDataPage";
        }

        // Every outcome is prefixed with the same flyout and navigation path.
        return $"/AppFlyoutPage/NavigationPage/{page}";
    }

    /// <inheritdoc />
    public async Task<bool> HasBabyCareRecordReportsAccessAsync(Guid entityId)
    {
        var visibleRoles = await GetVisibleOfflineUserRolesAsync().ConfigureAwait(false);

        // Access needs a visible baby-diary role for this entity whose role name is exactly
        // "Parent" or "FriendReport".
        return visibleRoles.Any(role => role.EntityId == entityId
                                     && role.IsBabyDiaryRole
                                     && (role.RoleName == "Parent" || role.RoleName == "FriendReport"));
    }

    /// <inheritdoc />
    public async Task UpdateUserRolesAsync(CancellationToken cancellationToken)
    {
        var userRoles = await _httpService.Post<UserRolesResponse>("api/MembershipApi/GetAllRoles", new Dictionary<string, string>(), cancellationToken);

        // Cancellation is checked after the request returns. Returning here before the delete
        // leaves the stored roles intact on failure or cancellation.
        if (cancellationToken.IsCancellationRequested || !userRoles.Success)
        {
            return;
        }

        // The store is replaced, not merged, so roles the server no longer returns disappear.
        // Inserts run one at a time after the delete.
        await _mobileUserRepository.DeleteAllRoles();

        foreach (var userRole in userRoles.Value.EntityRoles)
        {
            await _mobileUserRepository.InsertUserRole(userRole.Ordinal, userRole.EntityId, userRole.CareLocationId,
                userRole.RoleId, userRole.EntityName, userRole.RoleName, userRole.PortalId, userRole.IsBabyDiaryRole,
                userRole.EntityDescriptor, userRole.IsOpen, userRole.IsHidden);
        }
    }

    /// <summary>
    /// Maps stored roles to the service model
    /// </summary>
    /// <param name="userRoles">The list of user roles</param>
    /// <returns>An <see cref="EntityRolesList"/></returns>
    private static EntityRolesList MapStoredUserRolesToServiceModel(IEnumerable<IUserRole> userRoles)
    {
        // Each stored row becomes one EntityRole with the same ordinal, ids, names, descriptor and
        // open and hidden flags.
        var mappedUserRoles = userRoles.Select(x => new EntityRole(x.Ordinal, x.EntityId, x.CareLocationId, x.EntityName, x.EntityDescriptor, x.RoleId, x.PortalId, x.RoleName, x.IsOpen, x.IsHidden)).ToList();
        return new EntityRolesList(mappedUserRoles);
    }

    public async Task<FriendsAndFamilyModel?> GetFriendsAndFamilyAsync(CancellationToken cancellationToken)
    {
        // Offline and a failed response both give null, so callers cannot tell them apart from the
        // return value.
        if (_connectivity.NetworkAccess != NetworkAccess.Internet)
        {
            return null;
        }

        var friendsAndFamilyResult = await _httpService.Post<FriendsAndFamilyModel>("api/BabyDiaryFriendsAndFamilyApi/GetFriendsAndFamily", new Dictionary<string, string>(), cancellationToken);
        return friendsAndFamilyResult.Success ? friendsAndFamilyResult.Value : null;
    }

    public async Task<bool> InviteFriendsAndFamilyAsync(FriendsAndFamilyInvitationDetails invite, CancellationToken cancellationToken)
    {
        if (_connectivity.NetworkAccess != NetworkAccess.Internet)
        {
            return false;
        }

        var result = await _httpService.Post<BoolApiResponse>("api/BabyDiaryFriendsAndFamilyApi/InviteFriendsAndFamily", invite, cancellationToken);
        // True only when the call succeeds, carries a value and that value's Result is true.
        return result.Success && result.HasValue && result.Value.Result == true;
    }

    public async Task<bool> ResendInviteAsync(Guid inviteId, CancellationToken cancellationToken)
    {
        if (_connectivity.NetworkAccess != NetworkAccess.Internet)
        {
            return false;
        }
        // Only the invite id is sent; the other invite fields are left at their defaults.
        var result = await _httpService.Post<BoolApiResponse>("api/BabyDiaryFriendsAndFamilyApi/ResendInvite", new FriendsAndFamilyInvite { Id = inviteId }, cancellationToken);
        return result.Success && result.HasValue && result.Value.Result == true;
    }

    public async Task<bool> CancelInviteAsync(Guid inviteId, CancellationToken cancellationToken)
    {
        if (_connectivity.NetworkAccess != NetworkAccess.Internet)
        {
            return false;
        }
        var result = await _httpService.Post<BoolApiResponse>("api/BabyDiaryFriendsAndFamilyApi/CancelInvite", new FriendsAndFamilyInvite { Id = inviteId }, cancellationToken);
        return result.Success && result.HasValue && result.Value.Result == true;
    }

    public async Task<bool> GrantAccessAsync(FriendsAndFamilyInvite invite, CancellationToken cancellationToken)
    {
        if (_connectivity.NetworkAccess != NetworkAccess.Internet)
        {
            return false;
        }
        var result = await _httpService.Post<BoolApiResponse>("api/BabyDiaryFriendsAndFamilyApi/GrantAccess", invite, cancellationToken);
        return result.Success && result.HasValue && result.Value.Result == true;
    }

    public async Task<bool> RemoveAccessAsync(FriendsAndFamilyInvite invite, CancellationToken cancellationToken)
    {
        if (_connectivity.NetworkAccess != NetworkAccess.Internet)
        {
            return false;
        }
        var result = await _httpService.Post<BoolApiResponse>("api/BabyDiaryFriendsAndFamilyApi/RemoveAccess", invite, cancellationToken);
        return result.Success && result.HasValue && result.Value.Result == true;
    }

    /// <summary>
    /// Same request as the care-records visibility service. Here offline gives null instead of a
    /// fixed result, and a failed or empty response throws with the server message.
    /// </summary>
    public async Task<ManageCareRecordsResult?> ManageCareRecordsUpdateVisibilityAsync(Guid entityId, bool intendedIsHiddenValue, CancellationToken cancellationToken)
    {
        if (_connectivity.NetworkAccess == NetworkAccess.Internet)
        {
            var apiResult = await _httpService.Post<ManageCareRecordsResult>($"api/ManageCareRecordsApi/UpdateVisibility/{entityId}", intendedIsHiddenValue, cancellationToken);

            if (apiResult is { Success: true, HasValue: true })
            {
                return apiResult.Value;
            }

            throw new Exception(apiResult.Message);
        }
        else
        {
            return null;
        }
    }
}
