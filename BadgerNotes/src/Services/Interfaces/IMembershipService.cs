/*
 * Contract for membership data: the user's entity roles (online and offline), the care records
 * built from them, and the selected entity. It also covers the current user's profile and password
 * and friends-and-family invitations. Calls that take a CancellationToken go to the network.
 * GetOfflineUserRolesAsync takes none, so it can serve roles without a connection.
 */
using BadgerNotes.Models.CareRecord;
using Priderel.PatientPortal.ServiceModels.FriendsAndFamily;
using Priderel.PatientPortal.ServiceModels.Membership;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace BadgerNotes.Services.Interfaces
{
    public interface IMembershipService
    {
        Task<EntityRolesList?> GetUserRolesAsync(CancellationToken cancellationToken);

        Task<EntityRolesList?> GetOfflineUserRolesAsync();

        /// <summary>
        /// Synchronous, and it accepts null. It turns a roles list the caller already holds into
        /// care record models without fetching anything.
        /// </summary>
        List<CareRecordModel> GetCareRecords(EntityRolesList? entityRoles);

        Task<string> GetRoleNavigationRouteAsync();

        Task<bool> HasOpenRecords();

        Task<bool> HasBabyCareRecordReportsAccessAsync(Guid entityId);

        Task UpdateUserRolesAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Returns the EntityRole that was chosen and takes no argument, so the choice is made
        /// inside the implementation.
        /// </summary>
        Task<EntityRole> SetSelectedEntityId();

        Task<CareRecordModel> GetSelectedCareRecord();

        Task<User> GetCurrentUserAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Five bool preference flags follow in a fixed order. Named arguments keep call sites from
        /// mixing them up.
        /// </summary>
        Task<bool> UpdateCurrentUserAsync(string forename, string surname, string email, string mobileNumber,
            bool matNotesSmsOptIn, bool matNotesEmailAppointmentReminderOptIn,
            bool matNotesPushAppointmentReminderOptIn, bool matNotesMaternityCarePushOptIn,  bool consentedToBeContacted);

        Task<bool> ChangeCurrentPasswordAsync(string currentPassword, string newPassword);

        Task<CareRecordType> GetRoleEntityTypeAsync(Guid entityId);

        Task<bool> IsOpenPregnancy(Guid entityId);

        Task<FriendsAndFamilyModel> GetFriendsAndFamilyAsync(CancellationToken cancellationToken);

        /// <summary>
        /// New invitations take full details. Resend and cancel need only the invite id, while
        /// grant and remove take the whole invite object.
        /// </summary>
        Task<bool> InviteFriendsAndFamilyAsync(FriendsAndFamilyInvitationDetails invite, CancellationToken cancellationToken);

        Task<bool> ResendInviteAsync(Guid inviteId, CancellationToken cancellationToken);

        Task<bool> CancelInviteAsync(Guid inviteId, CancellationToken cancellationToken);

        Task<bool> GrantAccessAsync(FriendsAndFamilyInvite invite, CancellationToken cancellationToken);

        Task<bool> RemoveAccessAsync(FriendsAndFamilyInvite invite, CancellationToken cancellationToken);
    }
}
