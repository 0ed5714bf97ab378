/*
 * Declares membership operations: roles per entity, care records, the current user's profile and
 * password, and friends-and-family invites. Role lists come in two pairs. The UpdateAndGet pair
 * takes a cancellation token, while the Offline pair takes none. Each pair is split into all roles
 * and visible roles.
 */
using BadgerNotes.Models.CareRecord;
using Priderel.PatientPortal.ServiceModels.CareRecord.ManageCareRecords;
using Priderel.PatientPortal.ServiceModels.FriendsAndFamily;
using Priderel.PatientPortal.ServiceModels.Membership;

namespace BadgerNotes.Services.Core.Interfaces;

public interface IMembershipService
{
    Task<EntityRolesList> UpdateAndGetVisibleUserRolesAsync(CancellationToken cancellationToken);

    Task<EntityRolesList> UpdateAndGetUserRolesAsync(CancellationToken cancellationToken);

    Task<EntityRolesList> GetAllOfflineUserRolesAsync();

    Task<EntityRolesList> GetVisibleOfflineUserRolesAsync();

    /// <summary>
    /// This method is synchronous and takes an EntityRolesList, so it works on a list already
    /// obtained from one of the methods above.
    /// </summary>
    List<CareRecordModel> GetCareRecords(EntityRolesList entityRoles);

    Task<string> GetRoleNavigationRouteAsync(Guid selectedEntityId);

    Task<bool> HasOpenRecords();

    /// <summary>
    /// Checks to see if a baby has any reports (from the entity attribute) and if the user has maternity care records
    /// </summary>
    /// <param name="entityId">The babies entity id</param>
    /// <returns>A bool</returns>
    Task<bool> HasBabyCareRecordReportsAccessAsync(Guid entityId);

    Task UpdateUserRolesAsync(CancellationToken cancellationToken);

    Task<EntityRole> SelectMostRecentVisibleEntity();

    /// <summary>
    /// The result is nullable, so callers must handle the case where no care record comes back.
    /// </summary>
    Task<CareRecordModel?> GetSelectedCareRecord();

    Task<User> GetCurrentUserAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Every profile field and opt-in flag is passed positionally. With five bools in a row,
    /// swapped arguments still compile, so named arguments guard against silent mix-ups.
    /// </summary>
    Task<bool> UpdateCurrentUserAsync(
        string forename,
        string surname,
        string email,
        string mobileNumber,
        bool matNotesSmsOptIn,
        bool matNotesEmailAppointmentReminderOptIn,
        bool matNotesPushAppointmentReminderOptIn,
        bool matNotesMaternityCarePushOptIn,
        bool consentedToBeContacted);

    Task<bool> ChangeCurrentPasswordAsync(
        string currentPassword,
        string newPassword);

    Task<CareRecordType> GetRoleEntityTypeAsync(Guid entityId);

    Task<bool> IsOpenPregnancy(Guid entityId);

    Task<FriendsAndFamilyModel?> GetFriendsAndFamilyAsync(CancellationToken cancellationToken);

    Task<bool> InviteFriendsAndFamilyAsync(
        FriendsAndFamilyInvitationDetails invite, CancellationToken cancellationToken);

    Task<bool> ResendInviteAsync(Guid inviteId, CancellationToken cancellationToken);

    Task<bool> CancelInviteAsync(Guid inviteId, CancellationToken cancellationToken);

    Task<bool> GrantAccessAsync(FriendsAndFamilyInvite invite, CancellationToken cancellationToken);

    Task<bool> RemoveAccessAsync(FriendsAndFamilyInvite invite, CancellationToken cancellationToken);

    /// <summary>
    /// The parameters match IManageCareRecordsService.UpdateCareRecordsVisibilityAsync, but this
    /// result is nullable, so null must be handled here.
    /// </summary>
    Task<ManageCareRecordsResult?> ManageCareRecordsUpdateVisibilityAsync(Guid entityId, bool intendedIsHiddenValue, CancellationToken cancellationToken);
}
