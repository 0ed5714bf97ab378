using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BadgerNotes.Data.Models.Interfaces;
using BadgerNotes.Data.Repositories.Interfaces;
using BadgerNotes.Models.CareRecord;
using BadgerNotes.Resources.Strings;
using BadgerNotes.Services.Interfaces;
using BadgerNotes.Services.WebServices.Http.Interfaces;
using Priderel.PatientPortal.ServiceModels.ApiResponses;
using Priderel.PatientPortal.ServiceModels.FriendsAndFamily;
using Priderel.PatientPortal.ServiceModels.Membership;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

namespace BadgerNotes.Services
{
    public class MembershipService :
        IMembershipService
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

        /// <summary>
        /// List or roles assigned to the current user
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<EntityRolesList> GetUserRolesAsync(CancellationToken cancellationToken)
        {
            // Refreshes the stored roles from the server first, then always reads back from the
            // local store, so a failed or cancelled refresh still returns the last saved roles.
            await UpdateUserRolesAsync(cancellationToken);
            return await GetOfflineUserRolesAsync();
        }

        /// <summary>
        /// Select the most recent entity
        /// </summary>
        /// <returns></returns>
        public async Task<EntityRole> SetSelectedEntityId()
        {
            // Reads only the local store; no server refresh happens here, so call
            // UpdateUserRolesAsync beforehand if fresh roles are needed.
            EntityRolesList entityRoles = await GetOfflineUserRolesAsync();

            if (entityRoles.Any())
            {
                var selectedEntityRole = entityRoles.GetMostRecentEntityRole();
                // The entity id of the chosen role is passed to the auth service along with true;
                // returns null without touching the selection when no roles are stored.
                await _authService.ChangeSelectedEntity(selectedEntityRole.EntityId, true).ConfigureAwait(false);
                return selectedEntityRole;
            }
            return null;
        }

        /// <summary>
        /// Retrieve the selected care record
        /// </summary>
        /// <returns></returns>
        public async Task<CareRecordModel> GetSelectedCareRecord()
        {
            EntityRolesList entityRoles = await GetOfflineUserRolesAsync().ConfigureAwait(false);

            // Records are built in Ordinal order, so if more than one is flagged selected, the one
            // with the lowest Ordinal wins.
            var careRecords = entityRoles
            .OrderBy(role => role.Ordinal)
            .Select(role => new CareRecordModel(role))
            .ToList();

            CareRecordModel careRecord = null;

            if (entityRoles.Any())
            {
                // Returns null both when no roles are stored and when none of the stored roles is
                // marked selected.
                careRecord = careRecords.Where(entity => entity.IsSelected == true).FirstOrDefault();
            }
            return careRecord;
        }

        /// <summary>
        /// Retreive information about the currently logged in user.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<User> GetCurrentUserAsync(CancellationToken cancellationToken)
        {
            var endPoint = $"api/MembershipApi/GetCurrentUser";
            // The empty dictionary still sends a POST with no fields; any unsuccessful response
            // becomes null rather than an exception.
            var response = await _httpService.Post<User>(endPoint, new Dictionary<string, string>(), cancellationToken, showConnectionErrorToast: false).ConfigureAwait(false);

            if (response.Success)
                return response.Value;

            return null;
        }

        /// <summary>
        /// Request to update the user by calling to webservice and updating on local db.
        /// </summary>
        /// <returns><see cref="Task{TResult}"/> with the result of the update.</returns>
        /// <param name="forename"></param>
        /// <param name="surname"></param>
        /// <param name="email"></param>
        /// <param name="mobileNumber"></param>
        /// <param name="matNotesSmsOptIn">matnotes SMS optin</param>
        /// <param name="matNotesEmailAppointmentReminderOptIn">matnotes appointment reminder email optin</param>
        /// <param name="matNotesPushAppointmentReminderOptIn">matnotes appointment reminder push notification optin</param>
        /// <param name="matNotesMaternityCarePushOptIn">matnotes maternity care push notification optin</param>
        /// <param name="consentedToBeContacted">user matnotes consent</param>
        public async Task<bool> UpdateCurrentUserAsync(
            string forename,
            string surname,
            string email,
            string mobileNumber,
            bool matNotesSmsOptIn,
            bool matNotesEmailAppointmentReminderOptIn,
            bool matNotesPushAppointmentReminderOptIn,
            bool matNotesMaternityCarePushOptIn,
            bool consentedToBeContacted)
        {
            var endPoint = $"api/MembershipApi/UpdateCurrentUser";
            // Booleans are sent as bool.ToString(), which gives "True" or "False"; the server side
            // must accept that casing.
            var data = new Dictionary<string, string>
            {
                { "Forename", forename },
                { "Surname", surname },
                { "MobilePhone", mobileNumber},
                { "EmailAddress", email},
                { "MatNotesSmsOptIn", matNotesSmsOptIn.ToString()},
                { "MatNotesAppointmentReminderEmailOptIn", matNotesEmailAppointmentReminderOptIn.ToString()},
                { "MatNotesAppointmentReminderPushNotificationOptIn", matNotesPushAppointmentReminderOptIn.ToString()},
                { "MatNotesMaternityCarePushNotificationOptIn", matNotesMaternityCarePushOptIn.ToString()},
                { "MatNotesMotherConsentedToBeContacted", consentedToBeContacted.ToString()},
            };

            // Runs with CancellationToken.None, so the update cannot be cancelled by the caller
            // once started.
            var response = await _httpService.Post<bool>(endPoint, data, CancellationToken.None, showConnectionErrorToast: false).ConfigureAwait(false);
            return response.Success;
        }

        /// <summary>
        /// Update the current users password
        /// </summary>
        /// <param name="currentPassword"></param>
        /// <param name="newPassword"></param>
        /// <returns></returns>
        public async Task<bool> ChangeCurrentPasswordAsync(string currentPassword, string newPassword)
        {
            var endPoint = $"api/MembershipApi/ChangeCurrentPassword";
            var data = new Dictionary<string, string>
            {
                { "CurrentPassword", currentPassword},
                { "NewPassword", newPassword},
                { "ConfirmPassword", newPassword},
            };

            var response = await _httpService.Post<bool>(endPoint, data, CancellationToken.None, showConnectionErrorToast: false).ConfigureAwait(false);
            return response.Success;
        }

        /// <summary>
        /// Returns CareRecordType baby diary or antenatal care record.
        /// </summary>
        /// <param name="entityId"></param>
        /// <returns></returns>
        public async Task<CareRecordType> GetRoleEntityTypeAsync(Guid entityId)
        {
            // Assumes a stored role exists for entityId; the result is dereferenced without a null
            // check.
            var role = await _mobileUserRepository.GetEntityUserRoleAsync(entityId).ConfigureAwait(false);
            var result= role.IsBabyDiary ? CareRecordType.BabyDiary : CareRecordType.AntenatalCareRecord;
            return result;
        }

        /// <summary>
        /// Returns whether the supplied entity id relates to a bab diary or an open pregnancy in Maternity Record.
        /// </summary>
        /// <param name="entityId"></param>
        /// <returns></returns>
        public async Task<bool> IsOpenPregnancy(Guid entityId)
        {
            var role = await _mobileUserRepository.GetEntityUserRoleAsync(entityId).ConfigureAwait(false);
            // A baby diary never counts as an open pregnancy, even when its IsOpen flag is set.
            return !role.IsBabyDiary && role.IsOpen;
        }

        /// <summary>
        /// Retrieve a list of care records
        /// </summary>
        /// <returns></returns>
        public List<CareRecordModel> GetCareRecords(EntityRolesList entityRoles)
        {
            // Ordering happens before grouping, so each EntityId keeps its lowest-Ordinal role,
            // and groups come out in order of their first appearance.
            return entityRoles
                .OrderBy(entityRole => entityRole.Ordinal)
                .GroupBy(entityRole => entityRole.EntityId)
                .Select(entityRole => new CareRecordModel(entityRole.First()))
                .ToList();
        }

        public async Task<EntityRolesList> GetOfflineUserRolesAsync()
        {
            var userRoles = await _mobileUserRepository.GetUserRoles();
            return MapStoredUserRolesToServiceModel(userRoles);
        }

        public async Task<bool> HasOpenRecords()
        {
            var userRoles = await _mobileUserRepository.GetUserRoles();
            var openMatNotesEntities = userRoles.Where(record => record.IsOpen).ToList();
            var anyRecords = userRoles.Any();
            var anyOpenEntities = openMatNotesEntities.Any();
            // anyRecords is implied by anyOpenEntities, so this is true exactly when at least one
            // stored role is open.
            return anyRecords && anyOpenEntities;
        }

        /// <summary>
        /// Retrieve the users assigned entities and retrieve a route based
        /// on that information.
        /// </summary>
        /// <returns><see cref="Task{string} "/></returns>
        public async Task<string> GetRoleNavigationRouteAsync()
        {
            // Decides the start page from stored roles only: no roles gives the no-data page,
            // roles with none open give the closed-records page, otherwise the main tabs.
            var userRoles = await _mobileUserRepository.GetUserRoles();
            var openMatNotesEntities = userRoles.Where(record => record.IsOpen).ToList();

            string route;
            if (!userRoles.Any())
            {
                // The navigation parameters object is formatted into the route string as a query,
                // carrying the no-data message to the page.
                route = $"NoDataPage{new NavigationParameters { { "noDataMessage", AppResources.NoDataCareRecords } }}";
            }
            else
            {
                route = openMatNotesEntities.Any() ? "MainTabsPage" : "NoOpenCareRecordPage";
            }

            return $"app:///AppFlyoutPage/NavigationPage/{route}";
        }

        /// <summary>
        /// Retrieve whether or not the user has access to the baby care record reports.
        /// </summary>
        /// <param name="entityId"></param>
        /// <returns></returns>
        public async Task<bool> HasBabyCareRecordReportsAccessAsync(Guid entityId)
        {
            var entityRoles = await GetOfflineUserRolesAsync().ConfigureAwait(false);
            // Access needs a baby diary role for this exact entity whose role name is "Parent" or
            // "FriendReport"; role names are compared case-sensitively.
            return entityRoles.Any(role =>
                role.EntityId == entityId &&
                role.IsBabyDiaryRole &&
                (role.RoleName == "Parent" || role.RoleName == "FriendReport"));
        }

        /// <summary>
        /// Retrieve roles that a user has from the api and save to db.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task UpdateUserRolesAsync(CancellationToken cancellationToken)
        {
            var entityRolesResult = await _httpService.Post<UserRolesResponse>(endPoint: "api/MembershipApi/GetAllRoles", data: new Dictionary<string, string>(), cancellationToken: cancellationToken, showConnectionErrorToast: false);
            // On cancellation or failure the existing stored roles are left untouched, so the app
            // keeps working offline with the last known set.
            if (cancellationToken.IsCancellationRequested || !entityRolesResult.Success)
            {
                return;
            }

            // Stored roles are wiped before re-inserting, so any failure partway through the loop
            // leaves the store partly filled.
            await _mobileUserRepository.DeleteAllRoles();

            foreach (var role in entityRolesResult.Value.EntityRoles)
            {
                await _mobileUserRepository.InsertUserRole(
                    role.Ordinal,
                    role.EntityId,
                    role.CareLocationId,
                    role.RoleId,
                    role.EntityName,
                    role.RoleName,
                    role.PortalId,
                    role.IsBabyDiaryRole,
                    role.EntityDescriptor,
                    role.IsOpen);
            }
        }

        /// <summary>
        /// Get the users Friends & Family state,
        /// which includes a list of all online users
        /// who this user has invited and people who
        /// have invited this user to Friends & Family.
        /// </summary>
        /// <returns></returns>
        public async Task<FriendsAndFamilyModel> GetFriendsAndFamilyAsync(CancellationToken cancellationToken)
        {
            // Returns null when offline so callers can tell "no data available" apart from an
            // empty friends list.
            if (_connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return null;
            }

            var endpoint = "api/BabyDiaryFriendsAndFamilyApi/GetFriendsAndFamily";
            var data = new Dictionary<string, string>();

            var result = await _httpService.Post<FriendsAndFamilyModel>(endpoint, data, cancellationToken, showConnectionErrorToast: false);
            return result.Success
                ? result.Value
                : null;
        }

        /// <summary>
        /// Invite friends to view
        /// </summary>
        /// <param name="invite"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<bool> InviteFriendsAndFamilyAsync(FriendsAndFamilyInvitationDetails invite, CancellationToken cancellationToken)
        {
            // These friends-and-family calls return false both when offline and when the server
            // does not confirm, so false does not show which happened.
            if (_connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return false;
            }

            var endPoint = "api/BabyDiaryFriendsAndFamilyApi/InviteFriendsAndFamily";
            var result = await _httpService.Post<BoolApiResponse>(endPoint, invite, cancellationToken, showConnectionErrorToast: false);
            // True only when the call succeeded, a body came back and its Result was set to true;
            // a missing Result counts as false.
            var response = result.Success && result.HasValue && result.Value.Result.HasValue ? result.Value.Result.Value : false;
            return response;
        }

        /// <summary>
        /// Resend an invite to a friend or family member
        /// </summary>
        /// <param name="inviteId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<bool> ResendInviteAsync(Guid inviteId, CancellationToken cancellationToken)
        {
            if (_connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return false;
            }

            var endPoint = "api/BabyDiaryFriendsAndFamilyApi/ResendInvite";
            // Only the Id is filled in; the endpoint identifies the invite from that alone.
            var invite = new FriendsAndFamilyInvite { Id = inviteId };

            var result = await _httpService.Post<BoolApiResponse>(endPoint, invite, cancellationToken, showConnectionErrorToast: false);
            var response = result.Success && result.HasValue && result.Value.Result.HasValue ? result.Value.Result.Value : false;
            return response;
        }

        /// <summary>
        /// Cancel an invite for a given inviteId
        /// </summary>
        /// <param name="inviteId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<bool> CancelInviteAsync(Guid inviteId, CancellationToken cancellationToken)
        {
            if (_connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return false;
            }

            var endPoint = "api/BabyDiaryFriendsAndFamilyApi/CancelInvite";
            var invite = new FriendsAndFamilyInvite { Id = inviteId };

            var result = await _httpService.Post<BoolApiResponse>(endPoint, invite, cancellationToken, showConnectionErrorToast: false);
            var response = result.Success && result.HasValue && result.Value.Result.HasValue ? result.Value.Result.Value : false;
            return response;
        }

        /// <summary>
        /// Grant access to a friend or family member for a Baby Diary Entity
        /// </summary>
        /// <param name="invite"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<bool> GrantAccessAsync(FriendsAndFamilyInvite invite, CancellationToken cancellationToken)
        {
            if (_connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return false;
            }

            var endPoint = "api/BabyDiaryFriendsAndFamilyApi/GrantAccess";
            var result = await _httpService.Post<BoolApiResponse>(endPoint, invite, cancellationToken, showConnectionErrorToast: false);
            var response = result.Success && result.HasValue && result.Value.Result.HasValue ? result.Value.Result.Value : false;
            return response;
        }

        /// <summary>
        /// Remove access to a friend or family member ID
        /// for a Baby Diary Entity
        /// </summary>
        /// <param name="invite"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<bool> RemoveAccessAsync(FriendsAndFamilyInvite invite, CancellationToken cancellationToken)
        {
            if (_connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return false;
            }

            var endPoint = "api/BabyDiaryFriendsAndFamilyApi/RemoveAccess";
            var result = await _httpService.Post<BoolApiResponse>(endPoint, invite, cancellationToken, showConnectionErrorToast: false);
            var response = result.Success && result.HasValue && result.Value.Result.HasValue ? result.Value.Result.Value : false;
            return response;
        }

        /// <summary>
        /// IsBabyDiary from the stored role is not passed into EntityRole here, so any baby-diary
        /// flag on the mapped roles comes from EntityRole itself.
        /// </summary>
        static EntityRolesList MapStoredUserRolesToServiceModel(IEnumerable<IUserRole> userRoles)
        {
            return new EntityRolesList(userRoles.Select(x => new EntityRole(x.Ordinal, x.EntityId, x.CareLocationId, x.EntityName, x.EntityDescriptor, x.RoleId, x.PortalId, x.RoleName, x.IsOpen)).ToList());
        }
    }
}
